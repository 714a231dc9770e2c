using MFilesAPI;
using System;
using Newtonsoft.Json;
using MFiles.VAF.Configuration;

namespace RensaZo.Configuration
{
    partial class DefaultsProcessor
    {
        private partial class DefaultsMFMetaSections
        {
            //Ensure the metacard sections if null or empty when first created
            public void EnsureSections(MFilesAPI.Vault vault, DefaultsData defdata)
            {
                //Section: Set and update V2 section
                if (ruleV2 == null)
                {
                    // The V2 section must exist before the primary one, because the primary rule
                    // is keyed by ruleV2.Guid.
                    ruleV2 = CreateMFMetacardSectionV2(vault, defdata, secname, sectitle, secname);
                }
                else UpdateMFMetacardSectionV2(defdata, ruleV2, secname, secname, secnameOld);

                //Section: Set and update primary section
                if (rulePri == null)
                {
                    rulePri = CreateMFMetacardSectionPrimary(vault, defdata, ruleV2.Guid, secname, sectitle, secname);
                    // The behavior is stored as a JSON string; parsing it lets later calls edit it
                    // as an object. A fresh section needs no rename, hence the early return.
                    rulePriBeha = JsonConvert.DeserializeObject<dynamic>((string)rulePri.behavior);
                    return;
                }
                // An existing section is renamed from secnameOld to secname.
                UpdateMFMetacardSectionPrimary(rulePri, rulePriBeha, secname, secname, secnameOld);
            }
        }
    }
}
