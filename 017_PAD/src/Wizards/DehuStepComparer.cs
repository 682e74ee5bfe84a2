/*
 * Matches OutsideLog entries by LogName alone, using case-sensitive ordinal equality, for
 * hash-based operations such as Distinct.
 */
namespace PAD.Wizards
{
    using System.Collections.Generic;
    using PredictADry.BizLogic;

    /// <summary>Compares two OutsideLog entries for equality by name.</summary>
    public class DehuStepComparer : IEqualityComparer<OutsideLog>
    {
        /// <summary>Returns whether two OutsideLog entries share the same LogName.</summary>
        public bool Equals(OutsideLog x, OutsideLog y)
        {
            // Both entries and their LogName must be non-null, or the call throws.
            return x.LogName.Equals(y.LogName);
        }

        /// <summary>Returns the hash code of the LogName string of the given OutsideLog entry.</summary>
        public int GetHashCode(OutsideLog obj)
        {
            // Hashes the same string Equals compares, so equal entries always share a hash.
            return obj.LogName.GetHashCode();
        }
    }
}
