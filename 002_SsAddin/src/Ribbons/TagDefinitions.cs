/*
 * Holds the ribbon layout as static button and group definitions, and answers lookups by control
 * ID for one chosen set of groups. The static ButtonDefinition fields are built once, when the
 * type loads. Each static GroupDefinition property builds its group on first read and caches it,
 * so the same button object can sit under several keys and in several groups. An instance indexes
 * its groups by name, and every per-button get or set method finds its button through getButton.
 * Button images come from embedded resources in the add-in assembly, which is loaded once per
 * instance and then cached.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;

namespace SsAddin.Ribbons
{
    public class TagDefinitions
    {
        public string                            Name       { get; set; }
        /// <summary>
        /// Keyed by GroupDefinition.Name and filled only by the constructor.
        /// </summary>
        public Dictionary<string, GroupDefinition> Groups   { get; set; }

        /// <summary>
        /// This one object is registered under btnMailAddrbook, btnContractsAddrbook,
        /// btnCalendarAddrbook, btnTasksAddrbook, btnComposeAddrbook and btnAddrbook, so a status
        /// change made through any of those keys reaches all of them.
        /// </summary>
        public static ButtonDefinition AddrbookMenuShow = new ButtonDefinition(true, false, false,
            "actionShowAddrbook", "Addrbook.book.png", "Address book", "Show the layered address book.");
        /// <summary>
        /// Registered as btnTemplate in the compose tools, appointment, mail and meeting groups;
        /// AddrbookMenuBackTemplate is paired with it as btnBackTemplate in the same four groups.
        /// </summary>
        public static ButtonDefinition AddrbookMenuTemplate = new ButtonDefinition(true, false, false,
            "actionExtendTemplate", "Addrbook.expand.png", "Extend template", "Exchange body strings by template");
        public static ButtonDefinition AddrbookMenuBackTemplate = new ButtonDefinition(true, false, false,
            "actionBackTemplate", "Addrbook.compact.png", "Back template", "Recover the changed body strings by template");

        /// <summary>
        /// Built on first read and kept in the backing field, so later reads return the same
        /// GroupDefinition and changes to its buttons persist.
        /// </summary>
        public static GroupDefinition AddrbookExplorerMailGroup
        {
            get
            {
                if (null == _AddrbookExplorerMailGroup)
                {
                    _AddrbookExplorerMailGroup = new GroupDefinition("groupTabAddrbookExplorerMail", "Addrbook", true, false,
                        new Dictionary<string, ButtonDefinition>{
                            { "btnMailAddrbook", TagDefinitions.AddrbookMenuShow },
                        }
                    );
                }
                return _AddrbookExplorerMailGroup;
            }
        }
        private static GroupDefinition _AddrbookExplorerMailGroup = null;

        public static GroupDefinition AddrbookExplorerContractsGroup
        {
            get
            {
                if (null == _AddrbookExplorerContractsGroup)
                {
                    _AddrbookExplorerContractsGroup = new GroupDefinition("groupContractsAddrbook", "Addrbook", true, false,
                        new Dictionary<string, ButtonDefinition>{
                            { "btnContractsAddrbook", TagDefinitions.AddrbookMenuShow },
                        }
                    );
                }
                return _AddrbookExplorerContractsGroup;
            }
        }
        private static GroupDefinition _AddrbookExplorerContractsGroup = null;

        public static GroupDefinition AddrbookExplorerCalendarGroup
        {
            get
            {
                if (null == _AddrbookExplorerCalendarGroup)
                {
                    _AddrbookExplorerCalendarGroup = new GroupDefinition("groupCalendarAddrbook", "Addrbook", true, false,
                        new Dictionary<string, ButtonDefinition>{
                            { "btnCalendarAddrbook", TagDefinitions.AddrbookMenuShow },
                        }
                    );
                }
                return _AddrbookExplorerCalendarGroup;
            }
        }
        private static GroupDefinition _AddrbookExplorerCalendarGroup = null;

        public static GroupDefinition AddrbookExplorerTasksGroup
        {
            get
            {
                if (null == _AddrbookExplorerTasksGroup)
                {
                    _AddrbookExplorerTasksGroup = new GroupDefinition("groupTasksAddrbook", "Addrbook", true, false,
                        new Dictionary<string, ButtonDefinition>{
                            { "btnTasksAddrbook", TagDefinitions.AddrbookMenuShow },
                        }
                    );
                }
                return _AddrbookExplorerTasksGroup;
            }
        }
        private static GroupDefinition _AddrbookExplorerTasksGroup = null;

        /// <summary>
        /// Unlike the explorer mail, contacts, calendar and tasks groups, this group also carries
        /// the template and back-template buttons.
        /// </summary>
        public static GroupDefinition AddrbookExplorerComposeToolsGroup
        {
            get
            {
                if (null == _AddrbookExplorerComposeToolsGroup)
                {
                    _AddrbookExplorerComposeToolsGroup = new GroupDefinition(
                                                                 "groupTabAddrbookExplorerComposeTools"
                                , "Addrbook", true, false
                                , new Dictionary<string, ButtonDefinition>
                                {
                                      { "btnComposeAddrbook", TagDefinitions.AddrbookMenuShow}
                                    , { "btnTemplate",        TagDefinitions.AddrbookMenuTemplate}
                                    , { "btnBackTemplate",    TagDefinitions.AddrbookMenuBackTemplate}
                                    });
                }
                return _AddrbookExplorerComposeToolsGroup;
            }
        }
        private static GroupDefinition _AddrbookExplorerComposeToolsGroup = null;

        /// <summary>
        /// The appointment, mail, meeting and contact groups all use the key btnAddrbook for the
        /// same show button, so getButton finds that one object whichever of these groups it scans
        /// last.
        /// </summary>
        public static GroupDefinition AddrbookAppointmentGroup
        {
            get
            {
                if (null == _AddrbookAppointmentGroup)
                {
                    _AddrbookAppointmentGroup = new GroupDefinition("groupAddrbookNewAppointmentMessage", "Addrbook",
                        true, false,
                        new Dictionary<string, ButtonDefinition>{
                            { "btnAddrbook",     TagDefinitions.AddrbookMenuShow},
                            { "btnTemplate",     TagDefinitions.AddrbookMenuTemplate},
                            { "btnBackTemplate", TagDefinitions.AddrbookMenuBackTemplate}
                        }
                    );
                }
                return _AddrbookAppointmentGroup;
            }
        }
        private static GroupDefinition _AddrbookAppointmentGroup = null;

        public static GroupDefinition AddrbookMailGroup
        {
            get
            {
                if (null == _AddrbookMailGroup)
                {
                    _AddrbookMailGroup = new GroupDefinition("groupAddrbookNewMailMessage", "Addrbook", true, false,
                        new Dictionary<string, ButtonDefinition>{
                            { "btnAddrbook",  TagDefinitions.AddrbookMenuShow},
                            { "btnTemplate",  TagDefinitions.AddrbookMenuTemplate},
                            { "btnBackTemplate",  TagDefinitions.AddrbookMenuBackTemplate}
                        }
                    );
                }
                return _AddrbookMailGroup;
            }
        }
        private static GroupDefinition _AddrbookMailGroup = null;

        public static GroupDefinition AddrbookMeetingGroup
        {
            get
            {
                if (null == _AddrbookMeetingGroup)
                {
                    _AddrbookMeetingGroup = new GroupDefinition("groupAddrbookNewMeetingMessage", "Addrbook", true, false,
                        new Dictionary<string, ButtonDefinition>{
                            { "btnAddrbook",     TagDefinitions.AddrbookMenuShow},
                            { "btnTemplate",     TagDefinitions.AddrbookMenuTemplate},
                            { "btnBackTemplate", TagDefinitions.AddrbookMenuBackTemplate},
                        }
                    );
                }
                return _AddrbookMeetingGroup;
            }
        }
        private static GroupDefinition _AddrbookMeetingGroup = null;

        public static GroupDefinition AddrbookContactGroup
        {
            get
            {
                if (null == _AddrbookContactGroup)
                {
                    _AddrbookContactGroup = new GroupDefinition("groupAddrbookTabContact", "Addrbook", true, false,
                        new Dictionary<string, ButtonDefinition>{
                            { "btnAddrbook",     TagDefinitions.AddrbookMenuShow},
                        }
                    );
                }
                return _AddrbookContactGroup;
            }
        }
        private static GroupDefinition _AddrbookContactGroup = null;

        /// <summary>
        /// This option button and the three that follow are registered only in AboutGroup.
        /// </summary>
        public static ButtonDefinition ButtonOptionAddrbook = new ButtonDefinition(true, false, false,
            "actionOptionAddrbook", "Addrbook.addrbook_option.png", "Address book options",
            "Set the address book function's option settings.");

        public static ButtonDefinition ButtonOptionLocale = new ButtonDefinition(true, false, false,
            "actionOptionLocale", "Common.locale.png", "Set locale", 
            "Set the locale language to using addin.");
        public static ButtonDefinition ButtonOptionUpdateChecker = new ButtonDefinition(true, false, false,
            "actionOptionUpdateChecker", "Common.check_update.png",
            "Set periodic version check", "Set periodic version checker behavior.");
        public static ButtonDefinition ButtonOptionLogLevel = new ButtonDefinition(true, false, false,
            "actionOptionLogLevel", "Common.log.png", "Log Level", "Set the log level.");

        /// <summary>
        /// menuOption has an empty function string, so btnFunction returns "" for it rather than
        /// null.
        /// </summary>
        public static GroupDefinition AboutGroup
        {
            get
            {
                if (null == _AboutGroup)
                {
                    // Buttons created inline here exist only inside this cached group, unlike the
                    // static option buttons listed beside them.
                    _AboutGroup = new GroupDefinition("groupAbout", "Other", true, true,
                        new Dictionary<string, ButtonDefinition>{
                            {"menuOption",
                                new ButtonDefinition(true, true, false, "",
                                    "Common.global_setting.png", "Option", "The other options.")},
                            { "btnOptionAddrbook"       , TagDefinitions.ButtonOptionAddrbook},
                            { "btnOptionLocale"         , TagDefinitions.ButtonOptionLocale},
                            { "btnOptionUpdateChecker"  , TagDefinitions.ButtonOptionUpdateChecker},
                            { "btnOptionLogLevel"       , TagDefinitions.ButtonOptionLogLevel},
                            { "btnHelp",
                                new ButtonDefinition(true, true, false, "actionHelp",
                                    "Common.help.png", "Help", "View the help of this addin.")},
                            { "btnAbout",
                                new ButtonDefinition(true, true, false, "actionAbout",
                                    "Common.about_s.png", "About", "About this addin")},
                            { "btnLicense",
                                new ButtonDefinition(true, true, false, "actionLicense",
                                    "Common.license_s.png",
                                    "License", "Show your license information for to regist or update.")},
                            { "btnInformation",
                                new ButtonDefinition(true, true, false, "actionInformation",
                                    "Common.information_s.png",
                                    "Information", "Show the informations.")},
                        }
                    );
                }
                return _AboutGroup;
            }
        }
        private static GroupDefinition _AboutGroup = null;

        /// <summary>
        /// Null until the first image request, when ResourceAssembly loads it.
        /// </summary>
        private Assembly _ResourceAssembly;
        private string _ResourceAssemblyName;

        /// <summary>
        /// A null list throws in the foreach, and two groups with the same Name make Dictionary.Add
        /// throw ArgumentException, so names must be unique. Static groups passed to several
        /// instances are shared GroupDefinition objects.
        /// </summary>
        public TagDefinitions(string name, List<GroupDefinition> groups)
        {
            this.Name   = name;
            this.Groups = new Dictionary<string, GroupDefinition>();
            foreach (GroupDefinition group in groups)
            {
                this.Groups.Add(group.Name, group);
            }
        }

        /// <summary>
        /// Retrieve label of group from sentence settings.
        /// </summary>
        /// <param name="group_name">Name of group definition</param>
        /// <returns>Label of group definition</returns>
        public string getGroupText(string group_name)
        {
            // An unknown group name yields an empty string, not null.
            string label = "";

            if (Groups.ContainsKey(group_name))
            {
                label = Groups[group_name].Label;
            }
            return label;
        }

        /// <summary>
        /// Retrieve visible flag of group from setting.
        /// </summary>
        /// <param name="group_name">Name of group definition</param>
        /// <returns>Visible flag of group</returns>
        public bool getGroupVisible(string group_name)
        {
            // An unknown group name reads as hidden.
            bool visible_flag = false;

            if (Groups.ContainsKey(group_name))
            {
                visible_flag = Groups[group_name].Status.Visible;
            }
            return visible_flag;
        }

        /// <summary>
        /// Get the button from group in tag.
        /// </summary>
        /// <param name="id">The unique ID - a button name, or a function name.</param>
        /// <returns>The button definition.</returns>
        private ButtonDefinition getButton(string id)
        {
            // Only Buttons dictionary keys are matched, so an ID like btnAddrbook finds a button
            // but a function string like actionShowAddrbook does not.
            ButtonDefinition button = null;

            try
            {
                // Every group is scanned without stopping at the first hit, so when an ID exists
                // in several groups the one scanned last wins. A null id makes ContainsKey throw,
                // and the catch turns that, like any other exception, into a null result.
                foreach (var kv in Groups)
                {
                    var group = kv.Value;
                    // Find by id.
                    if (group.Buttons.ContainsKey(id))
                    {
                        button = group.Buttons[id];
                    }
                }
            }
            catch
            {
                button = null;
            }
            return button;
        }

        /// <summary>
        /// Get the visible flag for indecated button.
        /// </summary>
        /// <param name="id">The unique ID - a button name, or a function name.</param>
        /// <returns>visible flag of button</returns>
        public bool getVisible(string id)
        {
            // A missing button reads as hidden instead of throwing; getEnabled treats a missing
            // button as disabled in the same way.
            ButtonDefinition button = getButton(id);

            return (null != button) ? button.Status.Visible : false;
        }

        /// <summary>
        /// Set the visible flag for indecated button.
        /// </summary>
        /// <param name="id">The unique ID - a button name, or a function name.</param>
        /// <param name="flag">visible flag</param>
        public void setVisible(string id, bool flag)
        {
            ButtonDefinition button = getButton(id);
            // Unknown IDs are ignored. The flag is set through the button found, which may be a
            // static instance registered in other groups too, so the change shows wherever that
            // object is used; setEnabled behaves the same way.
            if (null != button)
            {
                button.Status.Visible = flag;
            }
        }

        /// <summary>
        /// Get the enabled flag for indecated button.
        /// </summary>
        /// <param name="id">The unique ID - a button name, or a function name.</param>
        /// <returns>enabled flag of button</returns>
        public bool getEnabled(string id)
        {
            ButtonDefinition button = getButton(id);
            return (null != button) ? button.Status.Enabled : false;
        }

        /// <summary>
        /// Set the enabled flag for indecated button.
        /// </summary>
        /// <param name="id">The unique ID - a button name, or a function name.</param>
        /// <param name="flag">visible flag</param>
        public void setEnabled(string id, bool flag)
        {
            ButtonDefinition button = getButton(id);
            if (null != button)
            {
                button.Status.Enabled = flag;
            }
        }

        /// <summary>
        /// Retrieve screenTip of button.
        /// </summary>
        /// <param name="id">The unique ID - a button name, or a function name.</param>
        /// <returns>ScreenTip</returns>
        public string getScreenTip(string id)
        {
            ButtonDefinition button = getButton(id);
            // Returns null for an unknown ID, unlike getGroupText, which returns an empty string.
            return (null != button) ? button.ScreenTip : null;
        }
        /// <summary>
        /// Retrieve supertip of button.
        /// </summary>
        /// <param name="id">The unique ID - a button name, or a function name.</param>
        /// <returns>SuperTip</returns>
        public string getSuperTip(string id)
        {
            ButtonDefinition button = getButton(id);
            return (null != button) ? button.SuperTip : null;
        }

        /// <summary>
        /// Retrieve image of button.
        /// </summary>
        /// <param name="id">The unique ID - a button name, or a function name.</param>
        /// <returns>Image of button</returns>
        public Bitmap getBitmap(string id)
        {
            ButtonDefinition button = getButton(id);
            Bitmap image = null;

            // A button without a matching resource also yields null, because getImageResource
            // catches its own failures.
            try
            {
                if (null != button)
                {
                    image = getImageResource(button.ImageName);
                }
            }
            catch
            {
                image = null;
            }

            return image;
        }

        private Assembly ResourceAssembly
        {
            get
            {
                // Assembly.Load runs once per instance, using the name in
                // ProductInformation.AddinDll; a load failure throws here and is caught in
                // getImageResource, which reads this property inside its try.
                if (this._ResourceAssembly == null)
                {
                    this._ResourceAssembly = Assembly.Load(SsOutlook.AddinLogic.ProductInformation.AddinDll);
                }
                return this._ResourceAssembly;
            }
        }
        private string ResourceAssemblyName
        {
            get
            {
                // Reading this forces the assembly load, and the name is cached after the first
                // read.
                if (this._ResourceAssemblyName == null)
                {
                    this._ResourceAssemblyName = this.ResourceAssembly.GetName().Name;
                }
                return this._ResourceAssemblyName;
            }
        }
        private Bitmap getImageResource(string name)
        {
            Bitmap image = null;

            try
            {
                // Example: the ImageName "Addrbook.book.png" becomes ResourceNamespaceName
                // followed by ".Images.Addrbook.book.png", the manifest resource name looked up
                // below.
                string fullname = $"{SsOutlook.AddinLogic.ProductInformation.ResourceNamespaceName}.Images.{name}";

                // GetManifestResourceStream returns null when no resource has that name; the
                // Bitmap constructor then throws, so a missing image ends up as null through the
                // catch.
                image = new Bitmap(this.ResourceAssembly.GetManifestResourceStream(fullname));
            }
            catch
            {
                image = null;
            }
            return image;

        }

        /// <summary>
        /// Retrieve action call of button.
        /// </summary>
        /// <param name="id">The unique ID - a button name, or a function name.</param>
        /// <returns>Action string</returns>
        public string btnFunction(string id)
        {
            // Returns null for an unknown ID. A known button returns its Function as stored, which
            // is an empty string for menuOption.
            string action = null;
            ButtonDefinition button = getButton(id);

            if (null != button)
            {
                action=button.Function;
            }
            return action;
        }
    }
}
