using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using Xunit;

public class ProgramTests
{
    // Runs the program's entry point on an arc file, as a user does, and returns what it prints.
    private static string Run(string arcs) {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, arcs);
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try {
            typeof(Program).Assembly.EntryPoint!.Invoke(null, new object[] { new[] { path } });
        } finally {
            Console.SetOut(console);
            File.Delete(path);
        }
        return output.ToString();
    }

    [Fact]
    public void ReportsVertexWithNoArcOut() {
        Assert.Contains("There is no arc from vertex 4.", Run("1 -> 2;\n2 -> 3;\n3 -> 1;\n2 -> 4;\n"));
    }

    [Fact]
    public void PrintsCycleFromSmallestVertex() {
        // The only Hamiltonian cycle; the first arc read starts from 9, not from the smallest vertex.
        Assert.Contains("4 -> 12 -> 9 -> 4\n", Run("digraph {\n  9 -> 4;\n  4 -> 12;\n  12 -> 4;\n  12 -> 9;\n}\n"));
    }

    [Fact]
    public void SaysWhenThereIsNoCycle() {
        Assert.Contains("There is no solution.", Run("1 -> 2;\n2 -> 1;\n3 -> 1;\n"));
        // No arcs, so no vertices: nothing to start a cycle from.
        Assert.Contains("There is no solution.", Run("digraph {\n}\n"));
    }

    private static ImmutableHashSet<int>? Solve(params int[][] rules) {
        List<ImmutableList<int>> list = new List<ImmutableList<int>>();
        foreach(int[] rule in rules) {
            list.Add(ImmutableList.Create(rule));
        }
        return Solver.Solver.FindAnswerSet(list, new Dictionary<int, int>());
    }

    [Fact]
    public void SolverKeepsToStableModels() {
        // 1 :- not 2.  2 :- not 1.  Exactly one of the two.
        ImmutableHashSet<int>? choice = Solve(new[] { 1, -2 }, new[] { 2, -1 });
        Assert.NotNull(choice);
        Assert.Single(choice!);
        // 1.  2 :- 2.  The fact holds; nothing supports 2 but itself.
        Assert.Equal(new[] { 1 }, Solve(new[] { 1 }, new[] { 2, 2 }));
        // The constraint ":- 1" removes the model that holds 1.
        Assert.Equal(new[] { 2 }, Solve(new[] { 1, -2 }, new[] { 2, -1 }, new[] { 0, 1 }));
        // 1 :- not 1.  No answer set.
        Assert.Null(Solve(new[] { 1, -1 }));
    }
}
