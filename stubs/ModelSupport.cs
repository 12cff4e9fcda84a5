// Stand-in for TestStand's process-model support (ManagedModelSupport). The result processing
// configurations live in <public>/Cfg/ResultProcessing.cfg (property text format) as
// Configurations[n].Name, .GUID and .ReportOptions.Directory; a new station starts with one. The
// host's dialogs that choose and edit a configuration are plain stand-in dialogs. Whether the new
// process models are active is the station setting NewModelsActive in Cfg/Station.ini (default true).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace ManagedModelSupport
{
    public static class NewModelsSupport
    {
        public static bool AreNewModelsActive(Engine engine)
        {
            return Station.ReadStationSetting("NewModelsActive", true);
        }
    }

    public static class NativeMethodsWrap
    {
        public const string CONFIGURATIONS = "Configurations";
        private const int INSERT = (int)PropertyOptions.PropOption_InsertIfMissing;

        public static string GetResultProcessingConfigurationFilePath(Engine engine)
        {
            var path = Path.Combine(Station.CfgDirectory, "ResultProcessing.cfg");
            if (!File.Exists(path))
            {
                var file = new PropertyObjectFile { Path = path };
                AddConfiguration(file.Data);
                file.WriteFile(WriteFileFormat.WriteFileFormat_Ini);
            }
            return path;
        }

        // Shows the configurations (with a button that adds one); returns the chosen index or -1.
        public static int DisplayResultProcessingConfigurationsDialog(Engine engine, int index)
        {
            var file = ReadFile(engine);
            var configurations = file.Data.GetPropertyObject(CONFIGURATIONS, INSERT);
            using (var dialog = NewDialog("Result Processing Configurations"))
            {
                var list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
                var add = new Button { Text = "Add", Dock = DockStyle.Bottom };
                for (var i = 0; i < configurations.GetNumElements(); ++i)
                {
                    list.Items.Add(configurations.GetPropertyObjectByOffset(i, 0).GetValString("Name", 0));
                }
                list.SelectedIndex = Math.Min(index, list.Items.Count - 1);
                add.Click += (sender, e) =>
                {
                    list.SelectedIndex = list.Items.Add(AddConfiguration(file.Data));
                    file.WriteFile(WriteFileFormat.WriteFileFormat_Ini);
                };
                dialog.Controls.Add(list);
                dialog.Controls.Add(add);
                return dialog.ShowDialog() == DialogResult.OK ? list.SelectedIndex : -1;
            }
        }

        // Edits the report directory of the named configuration; returns whether it was changed.
        public static bool DisplayEditResultProcessingConfigurationDialog(Engine engine, string configurationName)
        {
            var file = ReadFile(engine);
            var configurations = file.Data.GetPropertyObject(CONFIGURATIONS, 0);
            for (var i = 0; i < configurations.GetNumElements(); ++i)
            {
                var configuration = configurations.GetPropertyObjectByOffset(i, 0);
                if (configuration.GetValString("Name", 0) != configurationName)
                {
                    continue;
                }
                using (var dialog = NewDialog(configurationName))
                {
                    var directory = new TextBox { Dock = DockStyle.Top, Text = configuration.GetValString("ReportOptions.Directory", 0) };
                    dialog.Controls.Add(directory);
                    dialog.Controls.Add(new Label { Dock = DockStyle.Top, Text = "Report directory:" });
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return false;
                    }
                    configuration.SetValString("ReportOptions.Directory", INSERT, directory.Text);
                    file.WriteFile(WriteFileFormat.WriteFileFormat_Ini);
                    return true;
                }
            }
            throw new ArgumentException("Unknown result processing configuration '" + configurationName + "'.");
        }

        private static PropertyObjectFile ReadFile(Engine engine)
        {
            var file = new PropertyObjectFile { Path = GetResultProcessingConfigurationFilePath(engine) };
            file.ReadFile(TypeConflictHandlerTypes.ConflictHandler_AutoResolve);
            return file;
        }

        private static string AddConfiguration(PropertyObject data)
        {
            var configurations = data.GetPropertyObject(CONFIGURATIONS, INSERT);
            var count = configurations.GetNumElements();
            var name = "Configuration " + (count + 1);
            var prefix = "[" + count + "].";
            configurations.SetValString(prefix + "Name", INSERT, name);
            configurations.SetValString(prefix + "GUID", INSERT, Guid.NewGuid().ToString("B").ToUpperInvariant());
            configurations.SetValString(prefix + "ReportOptions.Directory", INSERT, "Reports");
            return name;
        }

        private static Form NewDialog(string title)
        {
            var dialog = new Form { Text = title, ClientSize = new Size(360, 200), StartPosition = FormStartPosition.CenterParent };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            dialog.Controls.Add(buttons);
            dialog.AcceptButton = ok;
            dialog.CancelButton = cancel;
            return dialog;
        }
    }
}
