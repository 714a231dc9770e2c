/*
 * Tracks nested section levels during defaults processing and applies property changes to each
 * mapped class. EnterLevel pushes a zero counter onto each index list, plus optional rule sets,
 * and ExitLevel pops them, so the two calls must pair.
 */
using MFilesAPI;
using RensaZo.Util;

namespace RensaZo.Configuration
{
	internal partial class DefaultsProcessor
	{
		private partial class DefaultsData
		{
			public void EnterLevel(object primary = null, object v2 = null, bool doRules = false)
			{
				seclevel++;
				IndexSection.Add(0);
				IndexSectionPrio.Add(0);
				IndexSectionProps.Add(0);
				if (doRules)
				{
						// A null argument falls back to the default metacard rule set.
						MFRuleSetPrimary.Add(primary != null ? primary : RensazoSecMetacardPrimary);
					MFRuleSetV2.Add(v2 != null ? v2 : RensazoSecMetacardV2);
				}
			}

			public void ExitLevel()
			{
				// Removing at seclevel before decrementing it pops the entry that EnterLevel
				// appended at that index.
				IndexSection.RemoveAt(seclevel);
				IndexSectionPrio.RemoveAt(seclevel);
				IndexSectionProps.RemoveAt(seclevel);
				// Rule sets are pushed only when doRules is set, so the count is checked before
				// removing.
				if (MFRuleSetPrimary.Count>seclevel)
					MFRuleSetPrimary.RemoveAt(seclevel);
				if (MFRuleSetV2.Count>seclevel)
					MFRuleSetV2.RemoveAt(seclevel);
				seclevel--;
			}

			public void AssociateClassProperty(Vault vault, PropertyDefAdmin pda, bool associate)
			{
				ClassesChanged = true;
				for (var clsidx = 1; clsidx <= ProcessMapClasses.Count; ++clsidx)
				{
					var objectClass = ProcessMapClasses[clsidx];
					// ProcessMapClasses is read from index 1 but ProcessMapClassProps from index
					// 0, hence clsidx - 1.
					MoveClassProperty(objectClass, ProcessMapClassProps[clsidx - 1], pda, associate, false);
				}
			}
			public void RemoveClassProperty(Vault vault, PropertyDefAdmin pda)
			{
				ClassesChanged = true;
				for (var clsidx = 1; clsidx <= ProcessMapClasses.Count; ++clsidx)
				{
					MFObjectOps.RemoveClassProperty(null, ProcessMapClasses[clsidx], pda);
				}
			}
			public void RemoveClassProperty(Vault vault, int pdefID)
			{
				ClassesChanged = true;
				for (var clsidx = 1; clsidx <= ProcessMapClasses.Count; ++clsidx)
				{
					MFObjectOps.RemoveClassProperty(null, ProcessMapClasses[clsidx], pdefID);
				}
			}
		}
	}
}
