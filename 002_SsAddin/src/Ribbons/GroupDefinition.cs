/*
 * Describes one ribbon group: its name, its label, its own ControlStatus and its buttons keyed by
 * id.
 */
using System.Collections.Generic;

namespace SsAddin.Ribbons
{
    /// <summary>
    /// A ribbon group: its buttons by id.
    /// </summary>
    public class GroupDefinition
    {
        public string                               Name    { get; private set; }
        public string                               Label   { get; private set; }
        public ControlStatus                        Status  { get; private set; }
        public Dictionary<string, ButtonDefinition> Buttons { get; private set; }

        public GroupDefinition(string name, string label, bool visible, bool enabled, Dictionary<string, ButtonDefinition> buttons)
        {
            Name    = name;
            Label   = label;
            Status  = new ControlStatus(visible, enabled);
            // The dictionary is stored, not copied, so later edits to it show in the group. Its
            // keys are the ids that the ribbon callbacks look up.
            Buttons = buttons;
        }
    }
}
