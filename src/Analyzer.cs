/*
 * Compiles a line-based source text into the Builder's instruction list. Build resets the Builder,
 * seeds a PASS at index 0 and maps each register name to an address with SetupMemory. It then
 * sends each line to a handler chosen by its first word. The handlers check operands against the
 * shared pattern and split conditions, parameter lists and expressions into tokens before calling
 * the matching Builder method, which emits the code and keeps the open-block stacks. The variables
 * and functions tables are shared with Builder, which reads addresses from the first and registers
 * functions in the second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Linq;
using System;

public class Analyzer : MonoBehaviour {
    public InputField memory;
    public Builder builder;
    string regex;

    /// <summary>
    /// Name to memory address, filled by SetupMemory and read by Builder.Type and
    /// Builder.GetVariable.
    /// </summary>
    public Dictionary<string, uint> variables;
    public Dictionary<string, Fun> functions;

    /// <summary>
    /// Counts handled lines. It is incremented only after a handler returns, so when a handler
    /// throws, the failing line has not been counted yet.
    /// </summary>
    public int lineError;
    
    public void Awake() {
        // Allows an optional @ or # prefix, then either a name of letters, dots and underscores
        // with digits allowed after the first character, or digits that may carry a minus and
        // another @.
        regex = @"^[@#]?(([A-Za-z._]+[0-9A-Za-z._]*)|@?\-?([0-9]+))$";
        variables = new Dictionary<string, uint>();
        functions = new Dictionary<string, Fun>();
    }

    public Instruction[] Build(string mainCode, string registers, uint shift) {
        builder.Reset();
        // Seeding PASS keeps Count at least 1, so BuildWhile's Count-1 cannot wrap below zero as a
        // uint, and a loop on the first line still has an index to return to.
        builder.instructions.Insert(0, new Instruction("PASS", 0));
        Debug.Log("Analyzing...");
        
        SetupMemory(registers, shift);

        // Only '\n' splits lines, and empty entries are dropped; whitespace-only lines survive the
        // split and reach the words.Length check.
        string[] lines = mainCode.Split(new string[]{"\n"}, StringSplitOptions.RemoveEmptyEntries);
        foreach(string line in lines) {
            string[] words = line.Split(new string[]{" ", "\t"}, StringSplitOptions.RemoveEmptyEntries);
            if(words.Length == 0) {
                Debug.Log("Skip Line");
            }
            else if(words[0] == "set") {
                // The keyword is stripped, so SolveSet sees the target at index 0.
                SolveSet(words.Skip(1).ToArray());
            }
            else if(words[0] == "if") {
                SolveIf(line);
            }
            else if(words[0] == "endif") {
                builder.BuildEndif();
            }
            else if(words[0] == "while") {
                SolveWhile(line);
            }
            else if(words[0] == "endwhile") {
                builder.BuildEndwhile();
            }
            else if(words[0] == "fun") {
                DeclareFunction(line);
            }
            else if(words[0] == "call") {
                // Passes the text after the first "call", so "call f : 1 x" becomes " f : 1 x".
                CallFunction(line.Substring(line.IndexOf("call") + 4));
            }
            else if(words[0] == "endfun") {
                builder.BuildEndFun();
            }else if (words[0] == "\n" || words[0] == ""){
                Debug.Log("Skip Line");
            }
            else if(words.Length != 0) {
                // Lines without a keyword, such as "x = a + 1" or "f : 1", are classified by
                // InferenceType.
                InferenceType(words, line);
            }
            else {
                throw new ArgumentException("Invalid exp: " + line);
            }
            lineError ++;
        }
        return builder.instructions.ToArray();
    }

    private void SetupMemory(string memoryMap, uint shift) {
        string[] lines = memoryMap.Split(new string[]{"\n"}, StringSplitOptions.RemoveEmptyEntries);
        for(uint i=0; i<lines.Length; i++) {
            if(lines[i].Length > 0) {
                // Addresses follow line order after empty lines are removed: with shift 100 and
                // lines "a" and "b", a gets 100 and b gets 101; a repeated name keeps the later
                // address.
                variables[lines[i]] = shift + i;
            }
        }
    }

    /// <summary>
    /// line[0] is the target and the expression starts at line[2]; a "set" line comes here without
    /// its keyword.
    /// </summary>
    private void SolveSet(string[] line) {
        string target = line[0];
        string[] exp = line.Skip(2).ToArray();

        // Only even positions are operands and get checked; the operators between them go to
        // Builder, whose table lookup fails on an unknown one. For "set x = a + 3", exp is [a, +,
        // 3], and a and 3 are checked.
        for(int i=0; i<exp.Length; i+=2) {
            if(!Regex.Match(exp[i], regex).Success) {
                throw new ArgumentException("Invalid: " + exp[i]);
            }
        }
        builder.BuildSet(target, exp);
    }

    private void SolveIf(string line) {
        string exp = line.Substring(line.IndexOf("if") + 2);
        
        string[] operators = {"==", "<=", ">=", "!=", "<", ">"};
        // String.Split tries the separators in array order at each position, so "<=" is matched
        // before "<". A condition with no operator yields one element, and values[1] throws
        // IndexOutOfRangeException.
        string[] values = exp.Split(operators, StringSplitOptions.None);
        
        string[] val1 = values[0].Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);
        string[] val2 = values[1].Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);

        string op = "";
        // Takes the first operator in list order that appears anywhere in exp, so "a <= b" yields
        // "<=", not "<". The 0 passed on is a placeholder target that BuildEndif patches.
        for(int i=0; i<operators.Length; i++) {
            if(exp.Contains(operators[i])) {
                op = operators[i];
                break;
            }
        }
        builder.BuildIf(0, val1, val2, op);
    }

    private void SolveWhile(string line) {
        // Takes the text after the first "while"; the rest works like SolveIf, with BuildEndwhile
        // patching the placeholder.
        string exp = line.Split(new string[]{"while"}, StringSplitOptions.None)[1];

        string[] operators = {"==", "<=", ">=", "!=", "<", ">"};
        string[] values = exp.Split(operators, StringSplitOptions.None);
        
        string[] val1 = values[0].Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);
        string[] val2 = values[1].Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);

        string op = "";
        for(int i=0; i<operators.Length; i++) {
            if(exp.Contains(operators[i])) {
                op = operators[i];
                break;
            }
        }
        builder.BuildWhile(0, val1, val2, op);
    }

    private void DeclareFunction(string line) {
        // The name is the second single-space token and the parameters are the tokens after the
        // first ':', so "fun f : a b" gives f with [a, b]. A line without ':' throws
        // IndexOutOfRangeException.
        string funName = line.Split(' ')[1];
        string[] vals = line.Split(':')[1].Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);
        builder.BuildFun(funName, vals);
    }

    private void CallFunction(string line) {
        // The name is the first token in both callers' forms, " f : 1 x" and "f : 1 x"; the
        // arguments follow the first ':'.
        string funName = line.Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries)[0];
        string[] vals = line.Split(':')[1].Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);
        builder.BuildCall(funName, vals);
    }

    private void InferenceType(string[] words, string line) {
        if(Regex.Match(words[0], regex).Success) {
            // Without @, a known variable before "=" is an assignment and a known function before
            // ":" is a call. With @, any "=" is accepted as an assignment through an address. A
            // one-word line throws IndexOutOfRangeException when words[1] is reached.
            if(words[0][0] != '@') {
                if(variables.ContainsKey(words[0]) && words[1] == "=") {
                    // The whole word array is passed, so words[0] is the target and the expression
                    // starts at words[2].
                    SolveSet(words);
                }
                else if(functions.ContainsKey(words[0]) && words[1] == ":") {
                    CallFunction(line);
                }
                else {
                    throw new ArgumentException("Invalid exp: " + line);
                }
            }
            else {
                if(variables.ContainsKey(words[0].Substring(1)) && words[1] == "=") {
                    SolveSet(words);
                }else if(words[1] == "=") {
                    SolveSet(words);
                }
                else {
                    throw new ArgumentException("Invalid exp: " + line);
                }
            }
        }
        else { 
            throw new ArgumentException("Invalid: " + words[0]);
        }
    }
}
