using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Solver
{
    // An answer set (stable model) solver for normal logic programs. A rule is a list: its head, then
    // its body literals. Atoms are numbered from 1, a literal -a is "not a", and head 0 makes the rule
    // a constraint, whose body must not hold.
    public static class Solver
    {
        // The assignment holds the atoms already decided: 1 for true, 0 for false. Returns the atoms
        // of a stable model that agrees with it, or null when there is none.
        public static ImmutableHashSet<int>? FindAnswerSet(List<ImmutableList<int>> rules, Dictionary<int, int> assignment) {
            Dictionary<int, int> values = new Dictionary<int, int>(assignment);
            if(!Propagate(rules, values)) {
                return null;
            }
            // Once every negated atom is decided, propagation has decided every atom, and the true
            // ones are the least model of the reduct.
            int negated = rules.SelectMany(rule => rule.Skip(1)).FirstOrDefault(literal => literal < 0 && Truth(values, literal) == -1);
            if(negated == 0) {
                return values.Where(pair => pair.Value == 1).Select(pair => pair.Key).ToImmutableHashSet();
            }
            foreach(int value in new[] { 0, 1 }) {
                ImmutableHashSet<int>? result = FindAnswerSet(rules, new Dictionary<int, int>(values) { [-negated] = value });
                if(result != null) {
                    return result;
                }
            }
            return null;
        }

        // Decides what every stable model that agrees with the values must hold; false when none can.
        private static bool Propagate(List<ImmutableList<int>> rules, Dictionary<int, int> values) {
            List<int> atoms = rules.SelectMany(rule => rule).Select(Math.Abs).Where(atom => atom != 0).Distinct().ToList();
            ILookup<int, ImmutableList<int>> byHead = rules.ToLookup(rule => rule[0]);
            bool changed = true;
            while(changed) {
                changed = false;
                // Derived while each undecided "not a" is read as false: must be true. Not derived
                // while it is read as true: must be false.
                HashSet<int> lower = LeastModel(rules, atom => Truth(values, -atom) == 1);
                HashSet<int> upper = LeastModel(rules, atom => Truth(values, -atom) != 0);
                foreach(int atom in atoms) {
                    if(lower.Contains(atom) && !Set(values, atom, ref changed)
                        || !upper.Contains(atom) && !Set(values, -atom, ref changed)) {
                        return false;
                    }
                }
                foreach(IGrouping<int, ImmutableList<int>> head in byHead) {
                    int truth = head.Key == 0 ? 0 : Truth(values, head.Key);
                    if(truth == 0) {
                        // A rule whose head is false must have a false body.
                        foreach(ImmutableList<int> rule in head) {
                            if(rule.Skip(1).Any(literal => Truth(values, literal) == 0)) {
                                continue;
                            }
                            List<int> open = rule.Skip(1).Where(literal => Truth(values, literal) == -1).ToList();
                            if(open.Count == 0 || open.Count == 1 && !Set(values, -open[0], ref changed)) {
                                return false;
                            }
                        }
                    } else if(truth == 1) {
                        // A true atom needs a rule whose body holds; where only one can, its body must.
                        List<ImmutableList<int>> supports = head.Where(rule => rule.Skip(1).All(literal => Truth(values, literal) != 0)).ToList();
                        if(supports.Count == 1 && !supports[0].Skip(1).All(literal => Set(values, literal, ref changed))) {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        private static HashSet<int> LeastModel(List<ImmutableList<int>> rules, Func<int, bool> negationHolds) {
            HashSet<int> model = new HashSet<int>();
            bool grown = true;
            while(grown) {
                grown = false;
                foreach(ImmutableList<int> rule in rules) {
                    if(rule[0] != 0 && !model.Contains(rule[0]) && rule.Skip(1).All(literal => literal > 0 ? model.Contains(literal) : negationHolds(-literal))) {
                        model.Add(rule[0]);
                        grown = true;
                    }
                }
            }
            return model;
        }

        // 1 when the literal is true, 0 when false, -1 when its atom is undecided.
        private static int Truth(Dictionary<int, int> values, int literal) {
            if(!values.TryGetValue(Math.Abs(literal), out int value)) {
                return -1;
            }
            return literal > 0 ? value : 1 - value;
        }

        // Makes the literal true; false when it is false already.
        private static bool Set(Dictionary<int, int> values, int literal, ref bool changed) {
            int truth = Truth(values, literal);
            if(truth == -1) {
                values[Math.Abs(literal)] = literal > 0 ? 1 : 0;
                changed = true;
            }
            return truth != 0;
        }
    }
}
