// Stand-in for Outlook, the host that loads the add-in: it starts the add-in, asks each ribbon
// for its groups and buttons as Outlook's ribbon callbacks would, and stops the add-in.
using System;

using SsOutlook;
using SsAddin.Ribbons;

namespace HostStandIn
{
    static class Program
    {
        static int Main()
        {
            Console.WriteLine("Host stand-in for Outlook: starting the SsAddin add-in");
            AddinLogic logic = new AddinLogic();
            logic.Start();
            foreach (TagDefinitions ribbon in logic.Ribbons)
            {
                Console.WriteLine($"ribbon {ribbon.Name}");
                foreach (GroupDefinition group in ribbon.Groups.Values)
                {
                    Console.WriteLine($"  group {group.Name} label={ribbon.getGroupText(group.Name)} visible={ribbon.getGroupVisible(group.Name)}");
                    foreach (string id in group.Buttons.Keys)
                    {
                        Console.WriteLine($"    button {id} visible={ribbon.getVisible(id)} enabled={ribbon.getEnabled(id)} tip=\"{ribbon.getScreenTip(id)}\" function={ribbon.btnFunction(id)} image={(null != ribbon.getBitmap(id) ? "loaded" : "missing")}");
                    }
                }
            }
            Console.WriteLine($"global settings locked={logic.GlobalSettings.Locked}");
            logic.Stop();
            Console.WriteLine("add-in stopped");
            return 0;
        }
    }
}
