/*
 * Removes a group from each of two rule objects when present: the one named secname from
 * rulePriBeha, and the first entry in ruleV2's behavior groups.
 */
namespace RensaZo.Configuration
{
    internal partial class DefaultsProcessor
    {
        private partial class DefaultsMFMetaSections
        {
            public void RemoveGroup()
            {
                if (rulePriBeha != null && rulePriBeha.Groups[secname] != null)
                {
                    rulePriBeha.Groups.Remove(secname);
                }
                // The Count check keeps RemoveAt(0) from running on an empty collection.
                if (ruleV2 != null && ruleV2.Behavior.Groups.Count > 0)
                {
                    ruleV2.Behavior.Groups.RemoveAt(0);
                }
            }
        }
    }
}
