/*
 * Reads a directed graph written as lines like "3 -> 5;" from the file named by the first argument
 * and searches it for a Hamiltonian cycle. Main builds an adjacency map keyed by source vertex and
 * stops if some arc leads to a vertex with no outgoing arc. solve numbers every vertex and arc,
 * turns the graph into integer lists for Solver.Solver.FindAnswerSet, and walks the returned
 * numbers from the smallest vertex to print the cycle.
 */
using Solver;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

class Program
{
    private static void Main(string[] args)
    {
        Console.WriteLine("Loading a digraph from file...");
        string text = File.ReadAllText(args[0]);
        Console.WriteLine("Graph loaded.");

        // Multiline makes ^ match at every line start, so each arc must begin its own line; text
        // after the semicolon is ignored and lines of other shapes are skipped.
        Regex regex = new Regex(@"^\s*(\d+)\s*->\s*(\d+);", RegexOptions.Multiline);

        // Only vertices that appear as a source get a key; targets keep file order, and a repeated
        // arc is stored twice.
        Dictionary<int, LinkedList<int>> graph = new Dictionary<int, LinkedList<int>>();
        foreach(Match arc in regex.Matches(text))
        {
            int kiindulo = Convert.ToInt32(arc.Groups[1].Value);
            int vege = Convert.ToInt32(arc.Groups[2].Value);
            if(!graph.ContainsKey(kiindulo))
            {
                graph[kiindulo] = new LinkedList<int>();
            }
            graph[kiindulo].AddLast(vege);
        }
        // Lists are created only when an arc is added, so every key has a target. The check that
        // matters is that each target is itself a key. The first vertex failing it is reported and
        // both loops stop.
        bool typable = true;
        foreach(KeyValuePair<int, LinkedList<int>> curr in graph)
        {
            int key = curr.Key;
            if(curr.Value.Count == 0)
            {
                Console.WriteLine($"There is no arc from vertex {key}.");
                typable = false;
                break;
            } else {
                foreach(int value in curr.Value)
                {
                    if(!graph.ContainsKey(value))
                    {
                        Console.WriteLine($"There is no arc from vertex {value}.");
                        typable = false;
                        break;
                    }
                }
                if(!typable)
                {
                    break;
                }
            }
        }
        // A file with no matching lines leaves the map empty.
        if(typable && graph.Count == 0)
        {
            Console.WriteLine("There is no solution.");
        }
        else if(typable)
        {
            solve(graph);
        }
    }

    internal static void solve(Dictionary<int, LinkedList<int>> graph) {
        // The smallest vertex is where the printed cycle starts and ends.
        int base_vertex = graph.Keys.Min();

        List<ImmutableList<int>> set = new List<ImmutableList<int>>();

        // One counter numbers everything, so no two items share a number and zero is never used.
        // For {1:[2], 2:[1]}, vertices 1 and 2 get 1 and 2, arc (1,2) gets 3 and visited-number 4,
        // and arc (2,1) gets 5 and 6.
        int i = 1;

        Dictionary<(int kiindulo, int vege), int> arcs = new Dictionary<(int kiindulo, int vege), int>();
        Dictionary<(int kiindulo, int vege), int> arcs_visited = new Dictionary<(int kiindulo, int vege), int>();
        Dictionary<int, int> vertices = new Dictionary<int, int>();

        foreach(int key in graph.Keys) {
            vertices[key] = i++;
        }

        foreach(KeyValuePair<int, LinkedList<int>> curr in graph) {
            int key = curr.Key;
            foreach(int value in curr.Value) {
                arcs[(key, value)] = i++;
                arcs_visited[(key, value)] = i++;
            }
        }

        foreach(KeyValuePair<int, LinkedList<int>> curr in graph) {
            int key = curr.Key;
            foreach(int value in curr.Value) {
                // irany inicializalas
                set.Add(ImmutableList.Create<int>(arcs[(key, value)], -arcs_visited[(key, value)]));

                // For each pair of arcs leaving the same vertex, lists tie this arc's
                // visited-number to the sibling's arc number and to the number of the arc from
                // value2 back into value.
                foreach(int value2 in curr.Value) {
                    // a kiindulobol ne lepjunk le elsore
                    if(value != value2) {
                        set.Add(ImmutableList.Create<int>(arcs_visited[(key, value)], arcs[(key, value2)]));
                    }
                    // ne lepjunk le olyan kicsucsba, ahonnan a kiindulo pont nem vezet ki
                    if(key != value2 && graph[value2].Contains(value)) {
                        set.Add(ImmutableList.Create<int>(arcs_visited[(key, value)], arcs[(value2, value)]));
                    }
                }

                // Only for the base vertex is the source's number left out of the arc's list.
                if(key != base_vertex) {
                    set.Add(ImmutableList.Create<int>(vertices[value], arcs[(key, value)], vertices[key]));
                } else {
                    set.Add(ImmutableList.Create<int>(vertices[value], arcs[(key, value)]));
                }
            }
            // valahova le kell lepjunk
            set.Add(ImmutableList.Create<int>(0, -vertices[key]));
        }

        // A null result means no answer set was found.
        ImmutableHashSet<int>? result = Solver.Solver.FindAnswerSet(set, new Dictionary<int, int>());

        if(result != null) {
            Console.WriteLine("There is the following Hamiltonian cycle:");
            int curr = base_vertex;

            Console.Write($"{curr}");
            // Each step follows the first outgoing arc of curr whose number is in result and stops
            // once the walk is back at the base vertex.
            do {
                Console.Write(" -> ");
                foreach(int value in graph[curr]) {
                    if(result.Contains(arcs[(curr, value)])) {
                        Console.Write($"{value}");
                        curr = value;
                        break;
                    }
                }
            } while(curr != base_vertex);
            Console.Write("\n");
        } else {
            Console.WriteLine("There is no solution.");
        }
    }
}
