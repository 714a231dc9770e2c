/*
 * Static helpers over Newtonsoft.Json: one loads a file as an untyped object, and the rest probe,
 * count, append or remove sequences of JTokens. The probing helpers stop at the first element, so
 * a lazy query is pulled only once. The removal helpers copy the sequence into a list first,
 * because removing tokens while a query still walks the tree could disturb the enumeration.
 */
using MFilesAPI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
namespace RensaZo.Util
{
    class NewtJson
    {
        public static object ReadJsonFromFile(string filepath)
        {
            // Asking for object gives a JToken tree for JSON objects and arrays, so callers cast
            // the result.
            return JsonConvert.DeserializeObject<object>(File.ReadAllText(filepath));
        }

        public static JToken FindFirstJToken(IEnumerable<JToken> tokens)
        {
            foreach (var item in tokens)
            {
                // Returns on the first element; an empty sequence yields null.
                return item;
            }

            return null;
        }

        public static bool HasJTokens(IEnumerable<JToken> tokens)
        {
            foreach (var item in tokens)
            {
                return true;
            }

            return false;

        }

        public static int CountJTokens(IEnumerable<JToken> tokens)
        {
            var count = 0;
            foreach (var item in tokens)
            {
                // Enumerates the whole sequence, so the cost is linear in its length.
                count++;
            }

            return count;
        }

        public static void AppendJTokens(JArray arr, IEnumerable<JToken> tokens)
        {
            foreach (var item in tokens)
            {
                arr.Add(item);
            }
        }

        public static void RemoveJTokens(IEnumerable<JToken> tokens)
        {
            var tokensList = new List<JToken>();

            foreach (var item in tokens)
            {
                tokensList.Add(item);
            }

            foreach (var item in tokensList)
            {
                item.Remove();
            }
        }

        public static void RemoveJTokensParent(IEnumerable<JToken> tokens)
        {
            var tokensList = new List<JToken>();

            foreach (var item in tokens)
            {
                // Root tokens have no parent and are skipped. For a property value the parent is
                // its JProperty, so the whole name/value pair is removed.
                if (item.Parent != null)
                {
                    tokensList.Add(item.Parent);
                }
            }

            foreach (var item in tokensList)
            {
                item.Remove();
            }
        }
    }
}
