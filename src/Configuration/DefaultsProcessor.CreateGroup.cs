using Newtonsoft.Json.Linq;

namespace RensaZo.Configuration
{

    /// <summary>
    /// Class which pulls and stores default data from a file stream.
    /// </summary>
    internal partial class DefaultsProcessor
    {
	   /// <summary>
	   /// Class holding default M-Files class metadata card data from config files for manipulation and storage.
	   /// </summary>
	   private partial class DefaultsMFMetaSections
	   {
		  /// <summary>
		  /// Creates a JSON group in the temp buffer for constructing a JSON file from.
		  /// </summary>
		  public void CreateGroup()
		  {
			 // Skips when a group already exists under this section name, so an existing group is
			 // never overwritten and repeat calls change nothing.
			 if (rulePriBeha != null && rulePriBeha.Groups[secname] == null)
			 {
				//instantiate group
				var bufferedGroup = new JObject();
				//set group values
				bufferedGroup["Title"] = sectitle;
				bufferedGroup["IsCollapsible"] = true;
				bufferedGroup["IsCollapsedByDefault"] = false;
				bufferedGroup["HasHeader"] = true;
				//insert buffer into the config groups under the section name
				rulePriBeha.Groups[secname] = bufferedGroup;
			 }
			 // Only adds when Groups is empty, so only the first call for this rule adds a group.
			 // Later section names add nothing here.
			 if (ruleV2 != null && ruleV2.Behavior.Groups.Count == 0)
			 {
				//instantiate group
				dynamic bufferedRule = new JObject();
				//set group values
				bufferedRule.GroupName = secname;
				bufferedRule.Title = sectitle;
				bufferedRule.IsCollapsible = true;
				bufferedRule.IsCollapsedByDefault = false;
				bufferedRule.HasHeader = true;
				//insert buff into the behavior groups
				ruleV2.Behavior.Groups.Add(bufferedRule);
			 }
		  }
	   }
    }
}
