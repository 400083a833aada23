/*
 * Loads window and skin settings from an XML file, at a path relative to the working directory,
 * into a dictionary keyed by the Option enum, and writes them back. The constructor picks a
 * default skin from the machine type, then Load runs Import. Import deserializes the file and
 * falls back to a full default set when the file cannot be parsed or has the wrong number of
 * entries. It ends the process when the file or its folder is missing. When defaults were used,
 * Load writes them straight back to the file. Typed properties read through GetOption, which
 * supplies fallbacks for absent keys, and Save applies the snap setting to the Windows registry
 * before rewriting the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace VirtualControlPanel
{
    public class Options
    {
        // Enums ////////////////////////////////
        public enum Option
        {
            /// <summary>
            /// Import requires the file to hold exactly as many entries as this enum has names,
            /// which is ten. Adding a member here changes the count a valid file must have.
            /// </summary>
            Skin, KeepOnTop, DisableSnap, AdjustTransparency, Transparency, AutoSize, Height, Width, Left, Top
        }

        /// <summary>
        /// Relative path, resolved against the process's current directory for both reading and
        /// writing.
        /// </summary>
        private const string _optionsFile = @"resources\vcp\options.xml";
        private const bool default_KeepOnTop = false;
        private const bool default_DisableSnap = false;
        private const bool default_AdjustTransparency = false;
        private const double default_Transparency = 100;
        private const bool default_AutoSize = true;
        private const double default_Height = 1;
        private const double default_Width = 2;
        private const double default_Left = 3;
        private const double default_Top = 0;
        /// <summary>
        /// DefaultOptions sets this, and Load checks it to decide whether to rewrite the file.
        /// </summary>
        private bool isDefaulted = false;
        /// <summary>
        /// Changes only how Import reports a parse failure. Both modes still end up with the
        /// default set (see Import).
        /// </summary>
        private bool isDebug = false;
        /// <summary>
        /// Stays the plasma skin unless the constructor's machine type selects another.
        /// </summary>
        private string default_skin = "acorn_plasma_vcp_skin";

        public string SkinFile
        {
            get { return GetOption(Option.Skin); }
        }
        public bool KeepOnTop
        {
            // Convert.ToBoolean accepts True or False in any letter case; any other stored text
            // throws FormatException.
            get { return Convert.ToBoolean(GetOption(Option.KeepOnTop)); }
        }
        public bool DisableSnap
        {
            get { return Convert.ToBoolean(GetOption(Option.DisableSnap)); }
        }
        public bool AdjustTransparency
        {
            get { return Convert.ToBoolean(GetOption(Option.AdjustTransparency)); }

        }
        public double Transparency
        {
            get { return Convert.ToDouble(GetOption(Option.Transparency)); }
        }
        public bool AutoSize
        {
            get { return Convert.ToBoolean(GetOption(Option.AutoSize)); }
        }
        public double Height
        {
            get { return Convert.ToDouble(GetOption(Option.Height)); }
        }
        public double Width
        {
            get { return Convert.ToDouble(GetOption(Option.Width)); }
        }
        public double Left
        {
            get { return Convert.ToDouble(GetOption(Option.Left)); }
        }
        public double Top
        {
            get { return Convert.ToDouble(GetOption(Option.Top)); }

        }
        public Dictionary<Option, VcpOption> OptionCollection { get; set; }
        /// <summary>
        /// One name and value pair as stored in the XML. XmlSerializer uses the parameterless
        /// constructor to rebuild each entry.
        /// </summary>
        public class VcpOption
        {
            public Option Name { get; set; }

            public string Value { get; set; }

            public VcpOption()
            {
            }
            public VcpOption(Option key, string value)
            {
                Name = key;
                Value = value;
            }

            public void Load(Dictionary<Option, VcpOption> vcpOptions)
            {
            }
            public void Save(Dictionary<Option, VcpOption> vcpOptions)
            {
            }
        }

        /// <summary>
        /// Sets default_skin before Load, because DefaultOptions copies it when the file has to be
        /// replaced. Machine types other than 0 to 3 keep the initial plasma skin.
        /// </summary>
        public Options(double machine_type, bool isDebug)
        {
            this.isDebug = isDebug;
            OptionCollection = new Dictionary<Option, VcpOption>();

            if (machine_type == 0) //mill
            {
                default_skin = "acorn_mill_vcp_skin";
            }
            else if (machine_type == 1) //lathe
            {
                default_skin = "acorn_lathe_vcp_skin";
            }
            else if (machine_type == 2) //router
            {
                default_skin = "acorn_router_vcp_skin";
            }
            else if (machine_type == 3) //plasma
            {
                default_skin = "acorn_plasma_vcp_skin";
            }
            Load();
        }


        /// <summary>
        /// Dictionary.Add throws ArgumentException on a name that is already present. A file
        /// holding ten entries with one name repeated passes Import's count check but stops here.
        /// </summary>
        public void Load()
        {
            List<VcpOption> vcpOptions = Import(_optionsFile);
            foreach (VcpOption vcpOption in vcpOptions)
            {
                OptionCollection.Add(vcpOption.Name, vcpOption);
            }

            // Persists the default set so the next start reads a complete file instead of
            // defaulting again.
            if (isDefaulted)
                Export(vcpOptions);
        }

        /// <summary>
        /// The DisableSnap lookup uses the indexer, which throws KeyNotFoundException if the key is
        /// absent. After a successful Load all ten keys are present, since ten distinct names cover
        /// every member.
        /// </summary>
        public void Save()
        {
            // disable/enable window snap feature
            if (Convert.ToBoolean(OptionCollection[Option.DisableSnap].Value))
            {
                // disable all snaps
                Microsoft.Win32.RegistryKey AdvancedKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Advanced");
                // Three Explorer values and the desktop arrangement value are written as "0" in
                // this branch and "1" in the other. CreateSubKey opens each key, creating it if
                // needed, under the current user only.
                AdvancedKey.SetValue("JointResize", "0");
                AdvancedKey.SetValue("SnapFill", "0");
                AdvancedKey.SetValue("SnapAssist", "0");
                AdvancedKey.Close();

                Microsoft.Win32.RegistryKey DeskTopKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Control Panel\Desktop");
                DeskTopKey.SetValue("WindowArrangementActive", "0");
                DeskTopKey.Close();
            }
            else
            {
                // enable all snaps
                Microsoft.Win32.RegistryKey AdvancedKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Advanced");
                AdvancedKey.SetValue("JointResize", "1");
                AdvancedKey.SetValue("SnapFill", "1");
                AdvancedKey.SetValue("SnapAssist", "1");
                AdvancedKey.Close();

                Microsoft.Win32.RegistryKey DeskTopKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Control Panel\Desktop");
                DeskTopKey.SetValue("WindowArrangementActive", "1");
                DeskTopKey.Close();
            }


            // The file is rewritten after the registry changes, from the dictionary's current
            // contents.
            Export(OptionCollection.Values.ToList());
        }

        /// <summary>
        /// Overwrites the file. The list actually written is rebuilt from OptionCollection, in the
        /// dictionary's key order, so the output always mirrors the dictionary whatever list the
        /// caller passes.
        /// </summary>
        private void Export(List<VcpOption> vcpOptions)
        {
            StreamWriter writer;
            writer = new StreamWriter(_optionsFile);

            vcpOptions = new List<VcpOption>(OptionCollection.Count);
            foreach (Option key in OptionCollection.Keys)
            {
                vcpOptions.Add(new VcpOption(key, OptionCollection[key].Value));
            }

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<VcpOption>));
            xmlSerializer.Serialize(writer, vcpOptions);

            // close writer
            writer.Close();
        }
        /// <summary>
        /// Returns the stored string, or a fallback for an absent key: False for the three toggles,
        /// True for AutoSize, the machine's default skin, and 0 for every numeric option. Those
        /// numeric fallbacks differ from what DefaultOptions writes, for example 100 for
        /// Transparency.
        /// </summary>
        private string GetOption(Option option)
        {
            VcpOption vcpOption;
            OptionCollection.TryGetValue(option, out vcpOption);

            // set default values
            if (vcpOption == null && (option == Option.KeepOnTop || option == Option.DisableSnap || option == Option.AdjustTransparency))
                return false.ToString();
            if (vcpOption == null && (option == Option.Transparency || option == Option.Height || option == Option.Width || option == Option.Left || option == Option.Top))
                return 0.ToString();
            if (vcpOption == null && option == Option.Skin)
                return default_skin;
            if (vcpOption == null && option == Option.AutoSize)
                return true.ToString();

            // Every Option member has a fallback above, so this line is reached only when the key
            // is present.
            return vcpOption.Value;

        }
        private List<VcpOption> Import(string optionsFile)
        {

            // Starts empty so that, if deserialization fails in debug mode, the count check below
            // sees 0 entries and still falls back to defaults.
            List<VcpOption> vcpOptions = new List<VcpOption>();

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<VcpOption>));

            // handles if does not exist
            try
            {
                // create reader & open file
                using (StreamReader reader = new StreamReader(optionsFile))
                {
                    // XmlSerializer reports malformed XML and unknown element or enum names as
                    // InvalidOperationException.
                    try
                    {
                        // load options
                        vcpOptions = (List<VcpOption>)xmlSerializer.Deserialize(reader);
                        reader.Close();
                    }
                    // catch deserialization issues
                    catch (InvalidOperationException oe)
                    {
                        if (isDebug)
                        {
                            MessageBox.Show($"{oe.Message}" + "  Not All Options is in the \\resources\\vcp\\options.xml ");
                        }
                        else
                        {
                            // Outside debug mode the defaults are loaded here, so the count check
                            // below passes with ten entries.
                            MessageBox.Show($"{oe.Message}" + "  Not All Options is in the \\resources\\vcp\\options.xml. Defaulting all options.");
                            reader.Close();
                            vcpOptions = DefaultOptions();
                        }
                    }
                }
            }
            // catch missing files
            catch (FileNotFoundException fe)
            {
                // A missing file or folder shows a message and then ends the process with exit
                // code 0, so the constructor never returns in that case.
                MessageBox.Show(fe.Message);
                Environment.Exit(0);
            }
            catch (DirectoryNotFoundException de)
            {
                MessageBox.Show(de.Message);
                Environment.Exit(0);
            }



            // Any count other than ten replaces the whole set with defaults, including the empty
            // list left by a parse failure in debug mode. For example, a file with nine entries
            // loses all nine values.
            if (vcpOptions.Count != Enum.GetNames(typeof(Option)).Length)
            {

                if (isDebug)
                {
                    MessageBox.Show("Defaulting all options.");
                    vcpOptions = DefaultOptions();
                }
                else
                {
                    MessageBox.Show("An option in \\resources\\vcp\\options.xml .");
                    vcpOptions = DefaultOptions();
                }
            }

            return vcpOptions;
        }

        /// <summary>
        /// Builds one entry per Option member in enum order, using the skin chosen by the
        /// constructor and the default_ constants. It then flags the instance so Load writes the
        /// set back.
        /// </summary>
        private List<VcpOption> DefaultOptions()
        {
            List<VcpOption> vcpOptions = new List<VcpOption>();
            VcpOption option;

            option = new VcpOption();
            option.Name = Option.Skin;
            option.Value = default_skin;
            vcpOptions.Add(option);

            option = new VcpOption();
            option.Name = Option.KeepOnTop;
            option.Value = default_KeepOnTop.ToString();
            vcpOptions.Add(option);

            option = new VcpOption();
            option.Name = Option.DisableSnap;
            option.Value = default_DisableSnap.ToString();
            vcpOptions.Add(option);

            option = new VcpOption();
            option.Name = Option.AdjustTransparency;
            option.Value = default_AdjustTransparency.ToString();
            vcpOptions.Add(option);

            option = new VcpOption();
            option.Name = Option.Transparency;
            option.Value = default_Transparency.ToString();
            vcpOptions.Add(option);

            option = new VcpOption();
            option.Name = Option.AutoSize;
            option.Value = default_AutoSize.ToString();
            vcpOptions.Add(option);

            option = new VcpOption();
            option.Name = Option.Height;
            option.Value = default_Height.ToString();
            vcpOptions.Add(option);

            option = new VcpOption();
            option.Name = Option.Width;
            option.Value = default_Width.ToString();
            vcpOptions.Add(option);

            option = new VcpOption();
            option.Name = Option.Left;
            option.Value = default_Left.ToString();
            vcpOptions.Add(option);

            option = new VcpOption();
            option.Name = Option.Top;
            option.Value = default_Top.ToString();
            vcpOptions.Add(option);

            isDefaulted = true;
            return vcpOptions;
        }
    }
}
