/*
 * Computes one number from a sequence of nodes, picked by the code held in a query's Limit.
 * Evaluate casts that code to ValueKind and picks a per-kind selector that reads one long from
 * each node. For some kinds it counts the nodes whose value is nonzero and at least a threshold.
 * For others it sums the values and ignores the threshold. Any other code goes to TryEvaluate,
 * which handles only Items by counting idle TimedRecord nodes; for everything else Evaluate marks
 * the query as not cached and returns 0. The selector delegates are static and built on first use,
 * while the threshold lives in a RangeFilter made for each call.
 */
namespace Core {
    using Algorithms;
    using Sessions;
    using Handlers;
    using Nodes;
    using AnimationData;
    using System;
    using System.Collections.Generic;

    internal class FilterEvaluator {
        /// <summary>
        /// Cached delegate for IsIdle, used only by TryEvaluate; it is built the first time
        /// TryEvaluate gets past the Items check and reused after that.
        /// </summary>
        private static Func<TimedRecord, bool> idlePredicate;
        /// <summary>
        /// Each of the 27 selector fields below caches the delegate for exactly one ValueKind case
        /// in Evaluate. A case builds its delegate the first time it runs and every later call
        /// reuses it, so a Select or Sum does not allocate a new delegate each time.
        /// </summary>
        private static Func<QuantifiedNode, long> delaySelector;
        private static Func<QuantifiedNode, long> progressSelector;
        private static Func<QuantifiedNode, long> footprintSelector;
        private static Func<QuantifiedNode, long> healthSelector;
        private static Func<QuantifiedNode, long> clipOffsetSelector;
        private static Func<QuantifiedNode, long> prioritySelector;
        private static Func<QuantifiedNode, long> durationSelector;
        private static Func<QuantifiedNode, long> flagsSelector;
        private static Func<QuantifiedNode, long> rotationSelector;
        private static Func<QuantifiedNode, long> tierSelector;
        private static Func<QuantifiedNode, long> offsetSelector;
        private static Func<QuantifiedNode, long> versionSelector;
        private static Func<QuantifiedNode, long> lengthSelector;
        private static Func<QuantifiedNode, long> costSelector;
        private static Func<QuantifiedNode, long> layerSelector;
        private static Func<QuantifiedNode, long> orderSelector;
        private static Func<QuantifiedNode, long> slotSelector;
        private static Func<QuantifiedNode, long> stageSelector;
        private static Func<QuantifiedNode, long> indexSelector;
        private static Func<QuantifiedNode, long> placementValueSelector;
        private static Func<QuantifiedNode, long> nodeRevisionSelector;
        private static Func<QuantifiedNode, long> groupSelector;
        private static Func<QuantifiedNode, long> penaltySelector;
        private static Func<QuantifiedNode, long> bonusSelector;
        private static Func<QuantifiedNode, long> statPrioritySelector;
        private static Func<QuantifiedNode, long> weightSelector;
        private static Func<QuantifiedNode, long> recordRevisionSelector;

        /// <summary>
        /// Handles the kinds Evaluate's switch does not list. It returns true only for
        /// ValueKind.Items, with result set to the number of idle TimedRecord nodes. The threshold
        /// argument is accepted but never read here, so Items counts are not filtered by it.
        /// </summary>
        public static bool TryEvaluate(Query query, IEnumerable<QuantifiedNode> nodes, long threshold, out long result) {
            // Set before any check so that the false path also leaves result at 0, which
            // Evaluate's default case then returns as its answer.
            result = 0L;
            ValueKind category = (ValueKind) query.Limit;
            if (category != ValueKind.Items) {
                return false;
            }
            // OfType keeps only the TimedRecord elements: nodes of other types are skipped without
            // error and add nothing to the count. For example, 3 TimedRecords and 2 other nodes
            // give a count over at most 3.
            IEnumerable<TimedRecord> source = Enumerables.OfType<TimedRecord>(nodes);
            if (FilterEvaluator.idlePredicate == null) {
                FilterEvaluator.idlePredicate = new Func<TimedRecord, bool>(FilterEvaluator.IsIdle);
            }
            // Counts the kept records that pass IsIdle; a record failing any of IsIdle's checks is
            // simply not counted.
            result = Enumerables.Count<TimedRecord>(source, FilterEvaluator.idlePredicate);
            return true;
        }

        /// <summary>
        /// The threshold defaults to long.MinValue, so with no argument every value passes the
        /// "&gt;= Threshold" half of RangeFilter. The count cases then reduce to counting nonzero
        /// values. Sum cases never use the threshold at all.
        /// </summary>
        public static long Evaluate(Query query, IEnumerable<QuantifiedNode> nodes, long threshold = -9223372036854775808L) {
            // One RangeFilter per call holds the threshold, and its Accept methods read it when
            // Count invokes them. Because it is created fresh here, concurrent calls with
            // different thresholds each get their own.
            RangeFilter filter = new RangeFilter();
            filter.Threshold = threshold;
            long num = 0L;
            // Of the 27 listed kinds, 14 use Count with a RangeFilter Accept method and 13 use
            // Sum. Any other value, including Unspecified and Items, falls to the default case.
            switch (((ValueKind) query.Limit)) {
                case ValueKind.Lengths:
                    if (FilterEvaluator.delaySelector == null) {
                        FilterEvaluator.delaySelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectDelay);
                    }
                    // Count pattern, used the same way by every filtered case. Each node is mapped
                    // to one long, and the values that are nonzero and at least the threshold are
                    // counted. Example with threshold 5 and values 0, 3, 7, 9: 0 fails the nonzero
                    // test and 3 is below 5, so the result is 2. With the default threshold the
                    // same values give 3.
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.delaySelector), new Func<long, bool>(filter.Accept1));
                    return num;

                case ValueKind.Widths:
                    if (FilterEvaluator.progressSelector == null) {
                        FilterEvaluator.progressSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectProgress);
                    }
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.progressSelector), new Func<long, bool>(filter.Accept2));
                    return num;

                case ValueKind.Depths:
                    if (FilterEvaluator.footprintSelector == null) {
                        FilterEvaluator.footprintSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectFootprint);
                    }
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.footprintSelector), new Func<long, bool>(filter.Accept3));
                    return num;

                case ValueKind.Heights:
                    if (FilterEvaluator.healthSelector == null) {
                        FilterEvaluator.healthSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectHealth);
                    }
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.healthSelector), new Func<long, bool>(filter.Accept4));
                    return num;

                case ValueKind.Weights:
                    if (FilterEvaluator.clipOffsetSelector == null) {
                        FilterEvaluator.clipOffsetSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectClipOffset);
                    }
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.clipOffsetSelector), new Func<long, bool>(filter.Accept5));
                    return num;

                case ValueKind.Scores:
                    if (FilterEvaluator.prioritySelector == null) {
                        FilterEvaluator.prioritySelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectPriority);
                    }
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.prioritySelector), new Func<long, bool>(filter.Accept6));
                    return num;

                case ValueKind.Counts:
                    if (FilterEvaluator.durationSelector == null) {
                        FilterEvaluator.durationSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectDuration);
                    }
                    // Sum pattern, used the same way by every unfiltered case. The selected values
                    // are added with no zero or threshold test, so values 0, 3, 7 give 10 whatever
                    // threshold was passed.
                    num = Enumerables.Sum<QuantifiedNode>(nodes, FilterEvaluator.durationSelector);
                    return num;

                case ValueKind.Totals:
                    if (FilterEvaluator.flagsSelector == null) {
                        FilterEvaluator.flagsSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectFlags);
                    }
                    num = Enumerables.Sum<QuantifiedNode>(nodes, FilterEvaluator.flagsSelector);
                    return num;

                case ValueKind.Offsets:
                    if (FilterEvaluator.rotationSelector == null) {
                        FilterEvaluator.rotationSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectRotation);
                    }
                    num = Enumerables.Sum<QuantifiedNode>(nodes, FilterEvaluator.rotationSelector);
                    return num;

                case ValueKind.Strides:
                    if (FilterEvaluator.tierSelector == null) {
                        FilterEvaluator.tierSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectTier);
                    }
                    num = Enumerables.Sum<QuantifiedNode>(nodes, FilterEvaluator.tierSelector);
                    return num;

                case ValueKind.Ranks:
                    if (FilterEvaluator.offsetSelector == null) {
                        FilterEvaluator.offsetSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectOffset);
                    }
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.offsetSelector), new Func<long, bool>(filter.Accept7));
                    return num;

                case ValueKind.Grades:
                    if (FilterEvaluator.versionSelector == null) {
                        FilterEvaluator.versionSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectVersion);
                    }
                    num = Enumerables.Sum<QuantifiedNode>(nodes, FilterEvaluator.versionSelector);
                    return num;

                case ValueKind.Spans:
                    if (FilterEvaluator.lengthSelector == null) {
                        FilterEvaluator.lengthSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectLength);
                    }
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.lengthSelector), new Func<long, bool>(filter.Accept8));
                    return num;

                case ValueKind.Shifts:
                    if (FilterEvaluator.costSelector == null) {
                        FilterEvaluator.costSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectCost);
                    }
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.costSelector), new Func<long, bool>(filter.Accept9));
                    return num;

                case ValueKind.Bases:
                    if (FilterEvaluator.layerSelector == null) {
                        FilterEvaluator.layerSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectLayer);
                    }
                    num = Enumerables.Sum<QuantifiedNode>(nodes, FilterEvaluator.layerSelector);
                    return num;

                case ValueKind.Limits:
                    if (FilterEvaluator.orderSelector == null) {
                        FilterEvaluator.orderSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectOrder);
                    }
                    num = Enumerables.Sum<QuantifiedNode>(nodes, FilterEvaluator.orderSelector);
                    return num;

                case ValueKind.Tones:
                    if (FilterEvaluator.slotSelector == null) {
                        FilterEvaluator.slotSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectSlot);
                    }
                    num = Enumerables.Sum<QuantifiedNode>(nodes, FilterEvaluator.slotSelector);
                    return num;

                case ValueKind.Pitches:
                    if (FilterEvaluator.stageSelector == null) {
                        FilterEvaluator.stageSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectStage);
                    }
                    num = Enumerables.Sum<QuantifiedNode>(nodes, FilterEvaluator.stageSelector);
                    return num;

                case ValueKind.Reaches:
                    if (FilterEvaluator.indexSelector == null) {
                        FilterEvaluator.indexSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectIndex);
                    }
                    num = Enumerables.Sum<QuantifiedNode>(nodes, FilterEvaluator.indexSelector);
                    return num;

                case ValueKind.Biases:
                    if (FilterEvaluator.placementValueSelector == null) {
                        FilterEvaluator.placementValueSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectPlacementValue);
                    }
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.placementValueSelector), new Func<long, bool>(filter.Accept10));
                    return num;

                case ValueKind.Windows:
                    if (FilterEvaluator.nodeRevisionSelector == null) {
                        FilterEvaluator.nodeRevisionSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectNodeRevision);
                    }
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.nodeRevisionSelector), new Func<long, bool>(filter.Accept11));
                    return num;

                case ValueKind.Floors:
                    if (FilterEvaluator.groupSelector == null) {
                        FilterEvaluator.groupSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectGroup);
                    }
                    num = Enumerables.Sum<QuantifiedNode>(nodes, FilterEvaluator.groupSelector);
                    return num;

                case ValueKind.Tiers:
                    if (FilterEvaluator.penaltySelector == null) {
                        FilterEvaluator.penaltySelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectPenalty);
                    }
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.penaltySelector), new Func<long, bool>(filter.Accept12));
                    return num;

                case ValueKind.Classes:
                    if (FilterEvaluator.bonusSelector == null) {
                        FilterEvaluator.bonusSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectBonus);
                    }
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.bonusSelector), new Func<long, bool>(filter.Accept13));
                    return num;

                case ValueKind.Masses:
                    if (FilterEvaluator.statPrioritySelector == null) {
                        FilterEvaluator.statPrioritySelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectStatPriority);
                    }
                    num = Enumerables.Sum<QuantifiedNode>(nodes, FilterEvaluator.statPrioritySelector);
                    return num;

                case ValueKind.Volumes:
                    if (FilterEvaluator.weightSelector == null) {
                        FilterEvaluator.weightSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectWeight);
                    }
                    num = Enumerables.Sum<QuantifiedNode>(nodes, FilterEvaluator.weightSelector);
                    return num;

                case ValueKind.Caps:
                    if (FilterEvaluator.recordRevisionSelector == null) {
                        FilterEvaluator.recordRevisionSelector = new Func<QuantifiedNode, long>(FilterEvaluator.SelectRecordRevision);
                    }
                    num = Enumerables.Count<long>(Enumerables.Select<QuantifiedNode, long>(nodes, FilterEvaluator.recordRevisionSelector), new Func<long, bool>(filter.Accept14));
                    return num;

                default:
                    // TryEvaluate receives the filter's threshold, but as noted above it does not
                    // use it. A false result means the code matched no case at all.
                    if (!TryEvaluate(query, nodes, filter.Threshold, out num)) {
                        // When no case matched, the query is told not to cache. num is still 0
                        // from TryEvaluate, so a 0 is returned in that case too.
                        query.SetCached(false);
                    }
                    return num;
            }
        }

        public FilterEvaluator() {
        }

        /// <summary>
        /// Because &amp;&amp; short-circuits, MeetsRequirements runs last and only for a record that passed
        /// the node, offset, ticks and kind checks. Its return value then decides the result.
        /// </summary>
        private static bool IsIdle(TimedRecord record) {
            // IsIdle requires GetNode to be true, offset and ticks both at or below zero, and
            // GetKind to be false before the parent check runs. For example, a record with offset
            // 1 is rejected at the second test.
            return (((record.GetNode() && (record.GetOffset() <= 0L)) && ((record.GetTicks() <= 0L) && !((QuantifiedNode) record).GetKind())) && record.MeetsRequirements(((MessageBase) record).GetParent()));
        }

        private static long SelectDelay(QuantifiedNode node) {
            // Each selector casts with "as", which gives null rather than throwing
            // InvalidCastException when the node is of another type. The method is then called on
            // that result. Most selectors cast to MapItem or TimedNode, and a few to TimedRecord.
            return (node as MapItem).GetDelay();
        }

        private static long SelectProgress(QuantifiedNode node) {
            return (node as MapItem).GetProgress();
        }

        private static long SelectFootprint(QuantifiedNode node) {
            return (node as TimedNode).GetFootprint();
        }

        private static long SelectHealth(QuantifiedNode node) {
            return (node as MapItem).GetHealth();
        }

        private static long SelectClipOffset(QuantifiedNode node) {
            return (node as TimedNode).GetClipOffset();
        }

        private static long SelectPriority(QuantifiedNode node) {
            return (node as TimedNode).GetPriority();
        }

        private static long SelectDuration(QuantifiedNode node) {
            // SelectDuration, SelectStatPriority and SelectWeight read through StatisticsRecord's
            // Read methods instead of Get methods.
            return (node as StatisticsRecord).ReadDuration();
        }

        private static long SelectFlags(QuantifiedNode node) {
            return (node as TimedNode).GetFlags();
        }

        private static long SelectRotation(QuantifiedNode node) {
            return (node as MapItem).GetRotation();
        }

        private static long SelectTier(QuantifiedNode node) {
            return (node as MapItem).GetTier();
        }

        private static long SelectOffset(QuantifiedNode node) {
            return (node as TimedRecord).GetOffset();
        }

        private static long SelectVersion(QuantifiedNode node) {
            return (node as TimedRecord).GetVersion();
        }

        private static long SelectLength(QuantifiedNode node) {
            return (node as TimedRecord).GetLength();
        }

        private static long SelectCost(QuantifiedNode node) {
            return (node as MapItem).GetCost();
        }

        private static long SelectLayer(QuantifiedNode node) {
            return (node as TimedNode).GetLayer();
        }

        private static long SelectOrder(QuantifiedNode node) {
            return (node as TimedNode).GetOrder();
        }

        private static long SelectSlot(QuantifiedNode node) {
            return (node as MapItem).GetSlot();
        }

        private static long SelectStage(QuantifiedNode node) {
            return (node as MapItem).GetStage();
        }

        private static long SelectIndex(QuantifiedNode node) {
            return (node as TimedNode).GetIndex();
        }

        private static long SelectPlacementValue(QuantifiedNode node) {
            // The only selector that casts to Placement; its value feeds the filtered Biases
            // count.
            return (node as Placement).GetValue();
        }

        private static long SelectNodeRevision(QuantifiedNode node) {
            // Reads GetRevision through TimedNode. SelectRecordRevision below calls a method of
            // the same name through TimedRecord, and the two selectors serve different ValueKind
            // cases.
            return (node as TimedNode).GetRevision();
        }

        private static long SelectGroup(QuantifiedNode node) {
            return (node as TimedNode).GetGroup();
        }

        private static long SelectPenalty(QuantifiedNode node) {
            return (node as MapItem).GetPenalty();
        }

        private static long SelectBonus(QuantifiedNode node) {
            // Calls GetBonus2 on MapItem.
            return (node as MapItem).GetBonus2();
        }

        private static long SelectStatPriority(QuantifiedNode node) {
            return (node as StatisticsRecord).ReadPriority();
        }

        private static long SelectWeight(QuantifiedNode node) {
            return (node as StatisticsRecord).ReadWeight();
        }

        private static long SelectRecordRevision(QuantifiedNode node) {
            return (node as TimedRecord).GetRevision();
        }

        /// <summary>
        /// Holds the threshold for one Evaluate call. It has 14 Accept methods with the same body,
        /// one for each filtered case in Evaluate, and each is wrapped in a new Func every time its
        /// case runs.
        /// </summary>
        private sealed class RangeFilter {
            /// <summary>
            /// Written once in Evaluate before any Accept method runs, and read by all of them.
            /// </summary>
            public long Threshold;

            public bool Accept1(long value) {
                // Accepts a value only if it is nonzero and at least Threshold. For threshold -2,
                // the values -3, 0 and -1 give false, false and true: zero is always rejected,
                // even when the threshold is below it.
                return (value != 0L) && (value >= this.Threshold);
            }

            public bool Accept2(long value) {
                return (value != 0L) && (value >= this.Threshold);
            }

            public bool Accept3(long value) {
                return (value != 0L) && (value >= this.Threshold);
            }

            public bool Accept4(long value) {
                return (value != 0L) && (value >= this.Threshold);
            }

            public bool Accept5(long value) {
                return (value != 0L) && (value >= this.Threshold);
            }

            public bool Accept6(long value) {
                return (value != 0L) && (value >= this.Threshold);
            }

            public bool Accept7(long value) {
                return (value != 0L) && (value >= this.Threshold);
            }

            public bool Accept8(long value) {
                return (value != 0L) && (value >= this.Threshold);
            }

            public bool Accept9(long value) {
                return (value != 0L) && (value >= this.Threshold);
            }

            public bool Accept10(long value) {
                return (value != 0L) && (value >= this.Threshold);
            }

            public bool Accept11(long value) {
                return (value != 0L) && (value >= this.Threshold);
            }

            public bool Accept12(long value) {
                return (value != 0L) && (value >= this.Threshold);
            }

            public bool Accept13(long value) {
                return (value != 0L) && (value >= this.Threshold);
            }

            public bool Accept14(long value) {
                return (value != 0L) && (value >= this.Threshold);
            }
        }

        /// <summary>
        /// The cases are matched on the numeric values below after casting query.Limit. Changing a
        /// number here changes which Limit codes reach which case.
        /// </summary>
        [Serializable]
        private enum ValueKind : uint {
            /// <summary>
            /// Not listed in Evaluate's switch, so it goes to the default case and TryEvaluate
            /// returns false for it.
            /// </summary>
            Unspecified = 0,
            Lengths = 55,
            Widths = 66,
            Depths = 69,
            Heights = 75,
            Weights = 76,
            Scores = 82,
            Counts = 97,
            Totals = 98,
            Offsets = 99,
            Strides = 100,
            Ranks = 110,
            Grades = 122,
            Spans = 124,
            Shifts = 132,
            Bases = 133,
            Limits = 139,
            Tones = 140,
            Pitches = 141,
            Reaches = 142,
            Biases = 160,
            Windows = 167,
            Floors = 169,
            Tiers = 174,
            Classes = 175,
            Masses = 178,
            Volumes = 179,
            /// <summary>
            /// The only kind with no case of its own in Evaluate. It reaches TryEvaluate through
            /// the default case, and TryEvaluate returns true only for it.
            /// </summary>
            Items = 194,
            Caps = 199
        }
    }
}
