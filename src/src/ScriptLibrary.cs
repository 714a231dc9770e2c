/*
 * Holds a list of scripts, each with a name, code text, numeric id and editor string.
 */
using System.Collections.Generic;

namespace RensaZo.src
{
    public class ScriptLibrary
    {
        public List<VPNScript> scripts = new List<VPNScript>();
        
    }

    public class VPNScript
    {
        public string name;
        public string code;
        public int id;
        public string editor;
    }
}
