/*
 * Adds a binding redirect for the System.Data.SQLite assembly to the runtime section of the
 * executable's configuration file when no entry naming that assembly exists. A named mutex
 * serializes edits across processes. The section's raw XML is searched as text, the new block is
 * spliced in as a string, and the configuration is saved. Any failure is logged at Info and
 * swallowed.
 */
using System;
using log4net;
using System.Configuration;
using System.Threading;

using EACommon.Legacy;

namespace IxleRel.Updating
{
    public class SqliteAssemblyUpdater : IAppConfigUpdater
    {
        private static readonly ILog log = LogManager.GetLogger("SqliteAssemblyUpdater"); 
        private static readonly string assemblyBindingSection = "runtime";
        /// <summary>
        /// Matched case-insensitively against the raw section XML; any existing entry naming this
        /// assembly, whatever versions it redirects, prevents the insert.
        /// </summary>
        private static readonly string SqliteAssemblyName = @"name=""System.Data.SQLite""";
        private static readonly string SqliteAssemblyInfoXml =
            @"      <dependentAssembly>" + Environment.NewLine +
            @"        <assemblyIdentity name=""System.Data.SQLite"" publicKeyToken=""db937bc2d44ff139"" culture=""neutral"" />" + Environment.NewLine +
            @"        <bindingRedirect oldVersion = ""1.0.88.0"" newVersion=""1.0.109.0"" />" + Environment.NewLine +
            @"     </dependentAssembly>";

        public SqliteAssemblyUpdater()
        {
        }

        public void UpdateAppConfigXml()
        {
            try
            {
                // The mutex is created unowned; WaitOne below blocks until no other holder has it,
                // and the finally releases it only after it was acquired.
                using (Mutex mutex = new Mutex(false, "MB_EA_APP_CONFIG"))
                { 
                    Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    ConfigurationSection section = config.GetSection(assemblyBindingSection);

                    // If the runtime section is absent, the mutex is never waited on and nothing
                    // changes.
                    if ((section != null) && (mutex.WaitOne()))
                    {
                        try
                        {
                            string sectionXml = section.SectionInformation.GetRawXml();

                            if (sectionXml.IndexOf(SqliteAssemblyName, StringComparison.OrdinalIgnoreCase) == -1)
                            {
                                log.Info("Adding Sqlite assembly redirect to the runtime section in the application configuration file");

                                // The block goes just before the closing assemblyBinding tag,
                                // inside the existing binding element. Without that element, one
                                // holding the block goes just before the closing runtime tag.
                                int index = sectionXml.IndexOf("</assemblyBinding>", StringComparison.OrdinalIgnoreCase);
                                // If neither closing tag is present, LastIndexOf returns -1,
                                // Insert throws, and the outer catch logs the exception.
                                string updatedSectionXml = (index != -1)
                                    ? sectionXml.Insert(index, SqliteAssemblyInfoXml)
                                    : sectionXml.Insert(sectionXml.LastIndexOf("</runtime>", StringComparison.OrdinalIgnoreCase),
                                        @"    <assemblyBinding xmlns=""urn:schemas-microsoft-com:asm.v1"">" + Environment.NewLine +
                                        SqliteAssemblyInfoXml + Environment.NewLine + "    </assemblyBinding>" + Environment.NewLine);

                                section.SectionInformation.SetRawXml(updatedSectionXml);
                                // Save writes the whole configuration back to the executable's
                                // config file while the mutex is still held.
                                config.Save();
                            }
                        }
                        finally
                        {
                            mutex.ReleaseMutex();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Info("Unable to add the Sqlite assembly redirect to the runtime section in the application configuration file", ex);
            }
        }

    }
}
