/*
 * Emits the instruction list for Analyzer's handlers. Expressions accumulate in vm.worka, with
 * vm.workb holding each next operand. A condition copies two expression results into vm.compa and
 * vm.compb and emits one comparison whose target is a placeholder. The ifscope, whilescope,
 * whilepoint and functionscope stacks keep the indices of those placeholders so the matching end
 * keyword can patch them, which needs properly nested blocks. Every patched target names the index
 * just before the instruction that should run next. Reset must run before each build to clear the
 * list and stacks and refill the operator table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Builder : MonoBehaviour {
    public Analyzer analyzer;
    public ItiMachine vm;
    public List<Instruction> instructions;
    /// <summary>
    /// Source operator to instruction name; a token missing here throws KeyNotFoundException in
    /// BuildExpression, BuildIf or BuildWhile.
    /// </summary>
    public Dictionary<string, string> operators;
    /// <summary>
    /// Maps each comparison to its negation; nothing reads it.
    /// </summary>
    public Dictionary<string, string> inverse;
    public Stack<uint> ifscope;
    public Stack<uint> whilescope;
    public Stack<uint> whilepoint;
    public Stack<uint> functionscope;

    public void Start() {
        Reset();
    }

    public void Reset() {
        ifscope = new Stack<uint>();
        whilescope = new Stack<uint>();
        whilepoint = new Stack<uint>();
        inverse = new Dictionary<string, string>();
        operators = new Dictionary<string, string>();
        instructions = new List<Instruction>();
        functionscope = new Stack<uint>();

        operators.Add("+", "SUM");
        operators.Add("-", "SUB");
        operators.Add("*", "MUL");
        operators.Add("/", "DIV");
        operators.Add("%", "MOD");
        operators.Add("<<", "SLEFT");
        operators.Add(">>", "SRIGHT");
        operators.Add("|", "OR");
        operators.Add("&", "AND");
        operators.Add("~", "NOT");
        operators.Add("==", "EQUAL");
        operators.Add("<", "LESS");
        operators.Add(">", "BIGGER");
        operators.Add("<=", "EQLESS");
        operators.Add(">=", "EQBIGGER");
        operators.Add("!=", "DIFF");

        inverse.Add("==", "!=");
        inverse.Add("<", ">=");
        inverse.Add(">", "<=");
        inverse.Add(">=", "<");
        inverse.Add("<=", ">");
        inverse.Add("!=", "==");
    }

    public void ShowCode() {
        int cont = 0;
        foreach(Instruction ins in instructions) {
            cont ++;
        }
    }

    public void BuildExpression(string[] expression) {
        SetOrMoveValue(expression[0], vm.worka);
        
        // Operators are emitted in source order with no precedence: for "a + 3 * 2", a goes to
        // worka, then 3 to workb and SUM, then 2 to workb and MUL. An even-length expression loads
        // only its first operand.
        if(expression.Length > 1 && expression.Length %2 == 1) {
            for(int i=1; i<expression.Length; i+=2) {
                string op = expression[i];
                string valToOperation = expression[i+1];
                SetOrMoveValue(valToOperation, vm.workb);
                MathValues(operators[op], vm.worka);
            }
        }
    }

    public void BuildSet(string target, string[] expression) {
        BuildExpression(expression);
        
        // The result is read back from worka before storing. "@5" stores to address 5, "@p" emits
        // POINTOUT with p's address, and a plain name stores to its own address.
        instructions.Add(new Instruction("MOVIN", vm.worka));
        if(target[0] == '@') {            
            int val;
            if(int.TryParse(target.Substring(1), out val)) {
                instructions.Add(new Instruction("MOVOUT", val));
            }
            else {
                instructions.Add(new Instruction("POINTOUT", GetVariable(target.Substring(1))));
            }
        }
        else {
            instructions.Add(new Instruction("MOVOUT", GetVariable(target)));
        }
    }

    public void BuildIf(uint gotoPosition, string[] expression1, string[] expression2, string op) {
        BuildExpression(expression1);
        instructions.Add(new Instruction("MOVIN", vm.worka));
        instructions.Add(new Instruction("MOVOUT", vm.compa));

        BuildExpression(expression2);
        instructions.Add(new Instruction("MOVIN", vm.worka));
        instructions.Add(new Instruction("MOVOUT", vm.compb));

        // Index of the comparison, which BuildEndif pops and patches.
        ifscope.Push((uint)instructions.Count);
        instructions.Add(new Instruction(operators[op], gotoPosition));
    }

    public void BuildWhile(uint gotoPosition, string[] expression1, string[] expression2, string op) {
        // Recorded before the condition code, so the closing GOTO reruns the condition. Count is
        // at least 1 because of Analyzer's leading PASS.
        whilepoint.Push((uint)instructions.Count -1);
        BuildExpression(expression1);
        instructions.Add(new Instruction("MOVIN", vm.worka));
        instructions.Add(new Instruction("MOVOUT", vm.compa));

        BuildExpression(expression2);
        instructions.Add(new Instruction("MOVIN", vm.worka));
        instructions.Add(new Instruction("MOVOUT", vm.compb));

        whilescope.Push((uint)instructions.Count);
        instructions.Add(new Instruction(operators[op], gotoPosition));
    }

    public void BuildEndwhile() {
        uint condpoint = whilescope.Pop();
        // The comparison's target becomes the index of the GOTO added next. With whilepoint 4 and
        // Count 20 at endwhile, the comparison gets 20 and the GOTO at 20 targets 4.
        instructions[(int)condpoint].data = instructions.Count;
        instructions.Add(new Instruction("GOTO",  whilepoint.Pop()));
    }

    public void BuildEndif() {
        // Targets the last instruction of the body, Count-1.
        instructions[(int)ifscope.Pop()].data = instructions.Count -1;
    }

    public void BuildFun(string name, string[] parameters) {
        Fun f = new Fun();
        // Registered before the body is built, so the body may call itself by name; a repeated
        // name replaces the earlier entry.
        analyzer.functions[name] = f;

        // This is the index of the skip GOTO below, and it is also the address BuildCall jumps to.
        f.position = (uint)instructions.Count;
        f.parameters = new uint[parameters.Length];

        for(int i=0; i<parameters.Length; i++) {
            // Only known variable names get an address; any other parameter keeps 0.
            if(Type(parameters[i]) == "variable") {
                f.parameters[i] = GetVariable(parameters[i]);
            }
        }

        functionscope.Push((uint)instructions.Count);
        // Placeholder that BuildEndFun patches to its JUMP, so straight-line execution passes over
        // the body.
        instructions.Add(new Instruction("GOTO", 0));
    }

    public void BuildEndFun() {
        // Takes the return address queued by BuildCall into vm.target and jumps through it.
        instructions.Add(new Instruction("DEQUEE", vm.target));
        instructions.Add(new Instruction("JUMP", vm.target));
        instructions[(int)functionscope.Pop()].data = instructions.Count -1;
    }

    public void BuildCall(string name, string[] parameters) {
        // Each argument is copied into its parameter's address. More arguments than parameters
        // throw IndexOutOfRangeException, and an unknown function name throws
        // KeyNotFoundException.
        for(int i=0; i<parameters.Length; i++) {
            SetOrMoveValue(parameters[i], analyzer.functions[name].parameters[i]);
        }
        // The SET lands at index Count, so Count + 2 is the index of the GOTO below, which serves
        // as the return address.
        instructions.Add(new Instruction("SET", instructions.Count + 2));
        instructions.Add(new Instruction("ENQUEE", vm.target));
        instructions.Add(new Instruction("GOTO", analyzer.functions[name].position));
    }

    public void MathValues(string op, uint target) {
        instructions.Add(new Instruction(op, target));
    }

    public void SetOrMoveValue(string value, uint register) {
        // A plain variable copies its contents and a number loads the literal. "#name" loads the
        // variable's address as an immediate, "@name" emits POINT with the variable's address, and
        // "@5" copies the contents of address 5. Each case ends with a MOVOUT into register.
        if(Type(value) == "variable") {
            instructions.Add(new Instruction("MOVIN", GetVariable(value)));
            instructions.Add(new Instruction("MOVOUT", register));
        }
        else if(Type(value) == "number") {
            instructions.Add(new Instruction("SET", GetImm(value)));
            instructions.Add(new Instruction("MOVOUT", register));
        }
        else if(Type(value) == "pointer") {
            instructions.Add(new Instruction("SET", GetVariable(value.Substring(1))));
            instructions.Add(new Instruction("MOVOUT", register));
        }
        else if(Type(value) == "adrByvar") {
            instructions.Add(new Instruction("POINT", GetVariable(value.Substring(1))));
            instructions.Add(new Instruction("MOVOUT", register));
        }
        else if(Type(value) == "adrByNum") {
            instructions.Add(new Instruction("MOVIN", GetImm(value.Substring(1))));
            instructions.Add(new Instruction("MOVOUT", register));
        }
        else {
            throw new System.ArgumentException("Invalid value: " + value);
        }
    }

    public string Type(string value) {
        int val = 0;
        // "@name" wins over "@number" when the text after @ is a known variable. Text matching no
        // form yields "unknow", which SetOrMoveValue rejects. An empty string throws
        // IndexOutOfRangeException at value[0].
        if(value[0] == '@') {
            string data = value.Substring(1);
            if(analyzer.variables.ContainsKey(data)) {
                return "adrByvar";
            }
            else if(int.TryParse(data, out val)) {
                return "adrByNum";
            }
            else {
                return "unknow";
            }
        }
        else if(value[0] == '#') {
            string data = value.Substring(1);
            if(analyzer.variables.ContainsKey(data)) {
                return "pointer";
            }
            else {
                return "unknow";
            }
        }
        else {
            if(analyzer.variables.ContainsKey(value))
                return "variable";
            else if(int.TryParse(value, out val))
                return "number";
            else
                return "unknow";
        }
    }

    public uint GetVariable(string value) {
        // An unknown name throws KeyNotFoundException.
        return analyzer.variables[value];
    }

    /// <summary>
    /// Non-numeric text yields 0 instead of an error.
    /// </summary>
    public int GetImm(string value) {
        int val = 0;
        if(int.TryParse(value, out val)) {
            return val;
        }
        else {
            return 0;
        }
    }
}
