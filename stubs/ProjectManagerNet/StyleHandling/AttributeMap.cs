// Stand-in for the ProjectManagerNet library (Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling): written from this project's callers.
using System.Collections.Generic;

namespace Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling
{
    /// <summary>
    /// Maps Project Manager attribute names to ISOGEN attribute names for one attribute-map context.
    /// </summary>
    public class AttributeMap
    {
        private readonly IDictionary<string, string> _map;

        public AttributeMap(IDictionary<string, string> map)
        {
            _map = map;
        }

        /// <summary>The ISOGEN attribute for a Project Manager attribute, or null when unmapped.</summary>
        public string GetIsogenAttribute(string projectManagerAttribute)
        {
            string isogen;
            return projectManagerAttribute != null && _map.TryGetValue(projectManagerAttribute, out isogen) ? isogen : null;
        }
    }
}
