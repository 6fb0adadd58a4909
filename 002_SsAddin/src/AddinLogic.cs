/*
 * Starts and stops the add-in for its host, and Start must come first. Start opens the log under
 * the user's application data folder and loads the Japanese phrase table only for a Japanese UI.
 * It then reads and checks the local and global settings, applies an unlicensed licence state,
 * runs the settings update against the configured server and builds the five ribbons. Stop writes
 * the local settings and closes the log, so it relies on what Start set up.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;

using Seal.Net;
using Seal.Slogger;
using Seal.STranslator;
using SsAddin;
using SsAddin.Ribbons;
using SsAddin.Settings;

namespace SsOutlook
{
    /// <summary>
    /// The add-in's logic as its host loads it: Start when the add-in starts up, Stop when it
    /// shuts down.
    /// </summary>
    public class AddinLogic : BizLogic
    {
        public static class ProductInformation
        {
            /// <summary>
            /// Used as the folder name under application data.
            /// </summary>
            public const string AddinDll              = "SsAddin";
            public const string ResourceNamespaceName = "SsAddin";
        }

        public SscLogger            Logger         { get; private set; }
        public GlobalSettings       GlobalSettings { get; private set; }
        public List<TagDefinitions> Ribbons        { get; private set; }

        private SscLogAdapter LogAdapter;
        private XmlTranslator Translator;

        /// <summary>
        /// Gives the text unchanged when no phrase table is loaded or it has no translation.
        /// </summary>
        public string tr(string text)
        {
            return (null != Translator) ? Translator.tr(text) : text;
        }

        public void Start()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ProductInformation.AddinDll);
            Directory.CreateDirectory(folder);

            // The two sizes are 524288 and 1048576 bytes. After Stop, the tests find the final
            // line in a .last file beside the log.
            LogAdapter = new SscKeepLastLimitLogFileAdapter(Path.Combine(folder, "SsAddin.log"), 512 * 1024, 1024 * 1024);
            LogAdapter.open();
            Logger = new SscLogger(LogAdapter, ELogLevel.LOGLEVEL_TRACE);
            Logger.traceLog($"add-in starting in {folder}");

            // Any other UI language leaves Translator null, so tr hands back its input.
            if ("ja" == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                string name = $"{ProductInformation.ResourceNamespaceName}.Resources.Japanese.xml";
                using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(name)))
                {
                    Translator = new XmlTranslator(reader);
                }
            }

            localSettings = new LocalSettings(Path.Combine(folder, "LocalSettings.xml"));
            localSettings.Read();
            localSettings.Check();
            GlobalSettings = new GlobalSettings(Path.Combine(folder, "GlobalSettings.xml"));
            GlobalSettings.Read();
            GlobalSettings.Check();
            // Keeps what Check repaired, and lays down the file on the first start.
            GlobalSettings.Write();

            // No licence client is part of this add-in: the state stays unlicensed.
            LicenseInfo license = new LicenseInfo();
            // A new LicenseInfo has every flag false and RUNTYPE_NONE.
            localSettings.UpdateLicenseSettings(license);
            GlobalSettings.UpdateLicenseSettings(license);

            // Set before the updater is given this logic object, because SyncSettings reads the
            // address from BizLogic.SettingsServerUrl. A missing key leaves it null.
            SettingsServerUrl = ConfigurationManager.AppSettings["SettingsServerUrl"];
            SettingsUpdater updater = new SettingsUpdater(this, GlobalSettings);
            updater.run();
            // The result and the error text are only logged; Start goes on whatever they are.
            Logger.traceLog($"settings update: {updater.WorkerResult} {updater.ErrorMessage}");
            if (updater.Updated)
            {
                // Replaces GlobalSettings.Data with a fresh read of GlobalSettings.xml.
                GlobalSettings.Read();
            }

            // Each ribbon id is paired with its groups: the explorer gets six and the other four
            // get one each. TagDefinitions throws ArgumentException when one group is listed twice
            // in a ribbon.
            Ribbons = new List<TagDefinitions>
            {
                new TagDefinitions("Microsoft.Outlook.Explorer", new List<GroupDefinition>
                {
                    TagDefinitions.AddrbookExplorerMailGroup,
                    TagDefinitions.AddrbookExplorerContractsGroup,
                    TagDefinitions.AddrbookExplorerCalendarGroup,
                    TagDefinitions.AddrbookExplorerTasksGroup,
                    TagDefinitions.AddrbookExplorerComposeToolsGroup,
                    TagDefinitions.AboutGroup,
                }),
                new TagDefinitions("Microsoft.Outlook.Mail.Compose", new List<GroupDefinition> { TagDefinitions.AddrbookMailGroup }),
                new TagDefinitions("Microsoft.Outlook.Appointment", new List<GroupDefinition> { TagDefinitions.AddrbookAppointmentGroup }),
                new TagDefinitions("Microsoft.Outlook.MeetingRequest.Send", new List<GroupDefinition> { TagDefinitions.AddrbookMeetingGroup }),
                new TagDefinitions("Microsoft.Outlook.Contact", new List<GroupDefinition> { TagDefinitions.AddrbookContactGroup }),
            };
            ListViewKeeper = new ListViewKeeper();
            Logger.traceLog("add-in started");
        }

        public void Stop()
        {
            // Only the local settings are written here; the global file was already written in
            // Start.
            localSettings.Write();
            Logger.traceLog("add-in stopped");
            // Closed last so that the stop message still reaches the file.
            LogAdapter.close();
        }
    }
}
