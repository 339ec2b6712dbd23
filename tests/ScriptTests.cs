/*
 * Checks the script language end to end and the pieces under it. Launched scripts run one pass,
 * and the tests read back the variables that operators, loops, branches, functions and the set and
 * call keywords leave. Other tests check Build's error messages, how the Assembler packs and
 * decodes words, and the listing ViewAssembly prints. They also check that ItiMachine and
 * ItiMachineBackup agree tick by tick, and that library packs take the first cells and run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class ScriptTests
{
    /// <summary>
    /// The first name gets cell 5, after the five the machine uses, so a is at 5 and r, the
    /// thirteenth, at 17.
    /// </summary>
    const string Vars = "a\nb\nc\nd\ne\nn\np\ni\ns\nk\nu\nv\nr\n";

    [Fact]
    public void AssignmentsEvaluateLeftToRightOverEveryOperandForm()
    {
        Scene scene = Game.Launch(
            "a = 2 + 3 * 4\n" +
            "b = 17 % 5 << 2 - 1 >> 1\n" +
            "c = 6 | 3 & 5\n" +
            "n = 5 ~ 0\n" +
            "d = 20 / 3\n" +
            "p = #a\n" +
            "@p = a + 1\n" +
            "e = @p\n" +
            "@30 = e - 1\n" +
            "k = @30\n", Vars).Frames(2);

        Assert.Equal(5u, scene.analyzer.variables["a"]);
        // Evaluation is strictly left to right, so 2 + 3 * 4 gives 20; then @p = a + 1 writes 21
        // into a through p, which holds a's cell 5.
        Assert.Equal(21, scene.Cell("a"));
        // 17 % 5 = 2, << 2 = 8, - 1 = 7, >> 1 = 3; likewise 6 | 3 = 7, & 5 = 5, and 5 ~ 0 gives
        // ~5.
        Assert.Equal(3, scene.Cell("b"));
        Assert.Equal(5, scene.Cell("c"));
        Assert.Equal(~5, scene.Cell("n"));
        Assert.Equal(6, scene.Cell("d"));
        Assert.Equal(5, scene.Cell("p"));
        Assert.Equal(21, scene.Cell("e"));
        Assert.Equal(20, scene.Cell("k"));
    }

    [Fact]
    public void IfWhileAndFunctionsBranchAndReturn()
    {
        Scene scene = Game.Launch(
            "fun add : u v\nr = u + v\nendfun\n" +
            "i = 0\ns = 0\nwhile i < 5\ns = s + i\ni = i + 1\nendwhile\n" +
            "k = 0\n" +
            "if s == 10\nk = k + 1\nendif\n" +
            "if s != 10\nk = k + 2\nendif\n" +
            "if s <= 9\nk = k + 4\nendif\n" +
            "if s >= 10\nk = k + 8\nendif\n" +
            "if s > 10\nk = k + 16\nendif\n" +
            "if 3 < s\nk = k + 32\nendif\n" +
            "add : s 4\n", Vars).Frames(2);

        // The loop adds 0 through 4, so s = 10. Of the six ifs only ==, >= and 3 < s hold, giving
        // 1 + 8 + 32, and add : s 4 sets r to 14.
        Assert.Equal(5, scene.Cell("i"));
        Assert.Equal(10, scene.Cell("s"));
        Assert.Equal(1 + 8 + 32, scene.Cell("k"));
        Assert.Equal(14, scene.Cell("r"));
        Assert.Equal(0u, scene.vm.stackCount);
    }

    [Fact]
    public void LoadingAProgramEmptiesTheStackThatAFailedRunLeft()
    {
        Scene scene = Game.Launch("fun f : u\nr = 1 / u\nendfun\nf : 0\n", Vars);
        // f : 0 divides by zero inside the function, so the frame throws (wrapped by reflection)
        // before the call's stack entry is popped.
        Assert.ThrowsAny<Exception>(() => scene.Frames(2));
        Assert.Equal(1u, scene.vm.stackCount);
        scene.packManager.Build();

        Assert.Equal(0u, scene.vm.stackCount);
        Assert.Equal(0, scene.vm.stack[0]);
    }

    [Fact]
    public void SetAndCallKeywordsWorkAsTheirPlainForms()
    {
        // The line holding only spaces and a tab is skipped.
        Scene scene = Game.Launch(
            "fun add : u v\nr = u + v\nendfun\n" +
            "set a = 2 + 3\n \t \nb = 2 + 3\n" +
            "call add : a 4\nc = r\nadd : b 1\n", Vars).Frames(2);

        Assert.Equal(5, scene.Cell("a"));
        Assert.Equal(5, scene.Cell("b"));
        Assert.Equal(9, scene.Cell("c"));
        // call add : a 4 gives r = 9, which is copied to c; add : b 1 then leaves r = 6.
        Assert.Equal(6, scene.Cell("r"));
    }

    [Fact]
    public void BadLinesThrowInvalid()
    {
        Scene scene = Game.Launch("", Vars);
        scene.main.code = "a = 1 + $\n";
        Assert.StartsWith("Invalid: $", Assert.Throws<ArgumentException>(() => scene.packManager.Build()).Message);
        scene.main.code = "a = 1\nfoo bar\n";
        Assert.StartsWith("Invalid exp: foo bar", Assert.Throws<ArgumentException>(() => scene.packManager.Build()).Message);
    }

    [Fact]
    public void AssemblerPacksAndLogDecodesEveryOperation()
    {
        string[] names = { "SET", "MOVIN", "MOVOUT", "GOTO", "JUMP", "ENQUEE", "DEQUEE", "SUM", "SUB", "MUL", "DIV", "MOD", "SLEFT", "SRIGHT", "OR", "AND", "NOT", "EQLESS", "EQBIGGER", "LESS", "BIGGER", "EQUAL", "DIFF", "PASS", "POINT", "POINTOUT" };
        // The word is the opcode shifted left by 27 plus the data, and the 26 opcodes fit in the 5
        // bits above.
        int[] words = Assembler.Mount(names.Select((name, i) => new Instruction(name, i + 100)).ToArray());

        for (int i = 0; i < names.Length; i++)
        {
            Assert.Equal((i << 27) + i + 100, words[i]);
            Instruction ins = Assembler.Log(words[i]);
            Assert.Equal(names[i], ins.name);
            Assert.Equal(i + 100, ins.data);
        }
    }

    [Fact]
    public void LogSignExtendsTheData()
    {
        int word = Assembler.Mount(new[] { new Instruction("GOTO", -5) })[0];
        // The data take the low 27 bits in two's complement, so -5 is stored as 2^27 - 5 beside
        // GOTO's opcode 3.
        Assert.Equal((3 << 27) | ((1 << 27) - 5), word);
        Assert.Equal(-5, Assembler.Log(word).data);
        // Bit 26 is the data's sign bit; (1 << 26) - 1 leaves it clear and decodes as positive.
        Assert.Equal((1 << 26) - 1, Assembler.Log((1 << 26) - 1).data);
    }

    [Fact]
    public void ViewAssemblyLogsTheLoadedProgram()
    {
        Scene scene = Game.Launch("a = 7\n", Vars);
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        // The finally block restores the console even when ViewAssembly throws.
        Console.SetOut(output);
        try
        {
            scene.packManager.ViewAssembly();
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal("View...\n0>PASS: 0\n1>SET: 7\n2>MOVOUT: 0\n3>MOVIN: 0\n4>MOVOUT: 5\n5>GOTO: 0\n", output.ToString());
    }

    [Fact]
    public void BothMachinesRunTheSameWordsToTheSameMemory()
    {
        Scene scene = Game.Launch(
            "fun add : u v\nr = u + v\nendfun\n" +
            "i = 0\nwhile i < 3\ni = i + 1\nendwhile\n" +
            "a = 6 * 7 - 2 / 4 % 7 << 3 >> 1 | 1 & 7\nn = a ~ 0\np = #a\n@p = @p + 1\n" +
            "if a > 1\nadd : a i\nendif\n", Vars);
        ItiMachineBackup backup = new ItiMachineBackup(1024, 256, 0, 1, 2, 3, 4);
        backup.Fetch(scene.vm.instructions);
        // The first tick steps over the leading PASS; one pass ends when PC is back at 1.
        scene.vm.Tick();
        backup.Tick();
        do
        {
            scene.vm.Tick();
            backup.Tick();
        } while (scene.vm.PC != 1);

        Assert.Equal(3, scene.Cell("i"));
        // a = 6 * 7 - 2 / 4 % 7 << 3 >> 1 | 1 & 7 goes 42, 40, 10, 3, 24, 12, 13, 5. Then @p = @p
        // + 1 through p = 5 makes a 6, and add : a i gives r = 6 + 3 = 9.
        Assert.Equal(6, scene.Cell("a"));
        Assert.Equal(9, scene.Cell("r"));
        Assert.Equal(scene.vm.memory, backup.memory);
        Assert.Equal(scene.vm.PC, backup.PC);
    }

    [Fact]
    public void PackManagerPutsLibrariesFirstAndLoadsTheProgram()
    {
        Scene scene = Game.Launch("", "");
        scene.main.code = "m = lib.v + 1\n";
        scene.main.registers = "input.horizontal\nm\n";
        Pack library = new Pack { name = "lib", registers = "v\n", code = "lib.v = 3\n" };
        scene.packManager.libraries.Add(library);
        scene.packManager.Build();
        scene.Frames(2);

        // Library variables come first, so lib.v takes cell 5, followed by the main pack's list in
        // its own order.
        Assert.Equal(new Dictionary<string, uint> { ["lib.v"] = 5, ["input.horizontal"] = 6, ["m"] = 7 }, scene.analyzer.variables);
        // The library's line runs before the main script's, so m = 3 + 1.
        Assert.Equal(4, scene.Cell("m"));
        Assert.Equal(6u, scene.inputDriver.horizontalAddr);
        Assert.Equal("GOTO", scene.packManager.software.Last().name);
        Assert.Equal(scene.packManager.software.Count, scene.vm.instructions.Length);
    }
}
