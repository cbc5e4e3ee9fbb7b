using System.Collections.Generic;

namespace EvlaRel
{
    /// <summary>
    /// A node of the settings tree: its caption, its description, its icon path and its children.
    /// </summary>
    public class PropertyNodeItem
    {
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public List<PropertyNodeItem> Children { get; set; }

        public PropertyNodeItem()
        {
            Children = new List<PropertyNodeItem>();
        }
    }
}
