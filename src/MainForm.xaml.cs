/*
 * Shows and edits a table of colors indexed by frequency band, device and zone, loaded from and
 * saved to per-user registry keys for the media player plugin given at construction. Each entry
 * holds an ARGB value whose nonzero alpha byte marks the zone as selected. Before the octave or
 * device on screen changes, UpdateSelection stores the list box selection and checked color into
 * the table, and the octave handler then redraws the new view from it. OK stores the current view
 * and starts the fade-out, whose completion writes the table back and sets DialogResult.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Media.Animation;

namespace AlienFXGUI
{
    public partial class MainForm : Window
    {
        #region Fields region
        /// <summary>
        /// One default ARGB color per octave, in the same order as the five octave items; each has
        /// alpha FF, so Set Default marks every zone selected.
        /// </summary>
        uint[] _defaultColorArray = { 0xFF8500A7, 0xFFFF0000, 0xFF0000FF, 0xFFFFFF00, 0xFFFFFFFF };
        int _pluginId;
        /// <summary>
        /// Set true only by OK; the fade-out completion handler reads it to decide whether to save.
        /// </summary>
        bool _closeReason;
        /// <summary>
        /// Indexed [octave, device, zone]; a value of 0 means the zone is not selected.
        /// </summary>
        uint[, ,] _selectionArray;
        /// <summary>
        /// Registry path segment for the chosen plugin; it stays null for an unknown plugin id.
        /// </summary>
        string _mediaPluginKey;
        /// <summary>
        /// Null until a color radio button raises Checked; UpdateSelection then saves nothing.
        /// </summary>
        RadioButton _selectedColorRadioButton;
        string[] _devStrings;
        string[] _zoneStrings;
        #endregion Fields region

        /// <summary>
        /// Leaves every field unset because InitControls is not called.
        /// </summary>
        public MainForm()
        {
            InitializeComponent(); 
        }

        public MainForm(int pluginId, string[] devStrings, string[] zoneStrings)
        {
            InitializeComponent();

            _pluginId = pluginId;

            _devStrings = devStrings;

            _zoneStrings = zoneStrings;

            InitControls();
        }

        #region Methods region

        /// <summary>
        ///  Initial controls
        /// </summary>
        void InitControls()
        {
            // Default color
            color_8500A7.IsChecked = true;

            // Octaves
            _comboBoxOctaves.Items.Add("16 to 100 Hz");
            _comboBoxOctaves.Items.Add("100 to 512 Hz");
            _comboBoxOctaves.Items.Add("512 to 2K Hz");
            _comboBoxOctaves.Items.Add("2K to 8K Hz");
            _comboBoxOctaves.Items.Add("8K to 16K Hz");

            // Devices
            foreach (string deviceString in _devStrings)
            {
                _comboBoxDevices.Items.Add(deviceString);
            }
                        
            _comboBoxDevices.SelectedIndex = 0;


            // Zones
            foreach (string zoneString in _zoneStrings)
            {
                _listBoxZones.Items.Add(zoneString);
            }


            // Sized after all three lists are filled, so its bounds match the indexes the handlers
            // use.
            _selectionArray = new uint[_comboBoxOctaves.Items.Count, _comboBoxDevices.Items.Count, _listBoxZones.Items.Count];

            // Media Player
            if (_pluginId == (int)enumPluginId.Windows_Media_Player)
            {
                _mediaPluginKey = "WMPPlugin";
            }
            else if (_pluginId == (int)enumPluginId.Winamp)
            {
                _mediaPluginKey = "WAMPPlugin";
            }
            else if (_pluginId == (int)enumPluginId.iTunes)
            {
                _mediaPluginKey = "WiTunesPlugin";
            }
            else
            {
                // Any other plugin id stops setup here, before the registry is read and before an
                // octave is selected. DialogResult can be set only once the dialog is shown, so the
                // dialog closes with false as soon as it is loaded.
                Loaded += delegate { DialogResult = false; };
                return;
            }

            // Read info from the registry
            for (int octaveIndex = 0; octaveIndex < _comboBoxOctaves.Items.Count; octaveIndex++)
            {
                for (int deviceIndex = 0; deviceIndex < _comboBoxDevices.Items.Count; deviceIndex++)
                {
                    // With octave 1 and device 0 the path ends in "Octave1\Device0".
                    string subKeyName = "Software\\Cyberel\\" + _mediaPluginKey + "\\Octave" + octaveIndex + "\\Device" + deviceIndex;

                    RegistryKey deviceKey = Registry.CurrentUser.OpenSubKey(subKeyName);

                    // A missing key is skipped, so its entries stay 0 and those zones show as
                    // unselected.
                    if (deviceKey != null)
                    {
                        for (int zoneIndex = 0; zoneIndex < _listBoxZones.Items.Count; zoneIndex++)
                        {
                            // An absent value defaults to 0; the DWORD arrives as an int and the
                            // cast keeps its bits, so 0xFF8500A7 survives the round trip. Zone 3
                            // reads the value named "Zone03".
                            _selectionArray[octaveIndex, deviceIndex, zoneIndex] = (uint)(Int32)deviceKey.GetValue("Zone0" + zoneIndex, 0);
                        }

                        deviceKey.Close();
                    }
                }
            }

            // Start with 16 to 100 Htz 
            _comboBoxOctaves.SelectedIndex = 0;
        }

        private void _bgImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void _buttonOK_Click(object sender, RoutedEventArgs e)
        {
            _closeReason = true;
            // The table is written only after the fade-out, so the view still on screen has to be
            // stored first.
            UpdateSelection(_comboBoxOctaves.SelectedIndex, _comboBoxDevices.SelectedIndex);
            HideMainWindow(_rootCanvas);

        }

        private void _buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            _closeReason = false;
            HideMainWindow(_rootCanvas);
        }

        private void _windowFadeOutStoryBoard_Completed(object sender, EventArgs e)
        {
            if (_closeReason == true)
            {
                for (int octaveIndex = 0; octaveIndex < _comboBoxOctaves.Items.Count; octaveIndex++)
                {
                    for (int deviceIndex = 0; deviceIndex < _comboBoxDevices.Items.Count; deviceIndex++)
                    {
                        string subKeyName = "Software\\Cyberel\\" + _mediaPluginKey + "\\Octave" + octaveIndex + "\\Device" + deviceIndex;

                        // Opened writable; keys that do not already exist are not created, so
                        // their entries are not written.
                        RegistryKey deviceKey = Registry.CurrentUser.OpenSubKey(subKeyName, true);

                        if (deviceKey != null)
                        {
                            for (int zoneIndex = 0; zoneIndex < _listBoxZones.Items.Count; zoneIndex++)
                            {
                                // The cast back to int keeps the bits so an ARGB value with a high
                                // alpha fits a DWORD.
                                deviceKey.SetValue("Zone0" + zoneIndex, (int)_selectionArray[octaveIndex,deviceIndex,zoneIndex], RegistryValueKind.DWord);
                            }

                            deviceKey.Close();
                        }
                    }
                }
            }
            // Setting DialogResult closes the window and makes ShowDialog return this value to
            // App.
            DialogResult = _closeReason;
        }
        #endregion Methods region

        #region Animations

        /// <summary>
        /// Show form animation
        /// </summary>
        /// <param name="targetCanvas">target canvas</param>
        private void ShowMainWindow(Canvas targetCanvas)
        {

            Storyboard s = (Storyboard)this.Resources["_windowFadeInStoryBoard"];
            // Points the storyboard's first animation at the canvas by name, which Begin then
            // resolves within that canvas.
            Storyboard.SetTargetName(s.Children[0], targetCanvas.Name);
            s.Begin(targetCanvas);
        }

        /// <summary>
        /// Hide form animation
        /// </summary>
        /// <param name="targetCanvas">target canvas</param>
        private void HideMainWindow(Canvas targetCanvas)
        {
            Storyboard s = (Storyboard)this.Resources["_windowFadeOutStoryBoard"];
            Storyboard.SetTargetName(s.Children[0], targetCanvas.Name);
            s.Begin(targetCanvas);
        }





        /// <summary>
        /// Starts the fade-in as soon as the window has loaded.
        /// </summary>
        private void _mainForm_Loaded(object sender, RoutedEventArgs e)
        {
            ShowMainWindow(_rootCanvas);
        }


        #endregion Animations


        private void _comboBoxOctaves_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(e.RemovedItems.Count > 0)
            {
                // The octave being left is found from the removed item and stored with the current
                // device before the new octave is drawn.
                UpdateSelection(_comboBoxOctaves.Items.IndexOf(e.RemovedItems[0]), _comboBoxDevices.SelectedIndex);

            }

            // SelectedIndex is -1 while Set Default clears the combo box, and nothing is redrawn
            // then.
            if(_comboBoxOctaves.SelectedIndex >= 0)
            {
                string colorRadioButtonString = "";
                _listBoxZones.SelectedItems.Clear();

                
                for (int zoneIndex = 0; zoneIndex < _listBoxZones.Items.Count; zoneIndex++)
                {

                    // Only entries with a nonzero alpha byte count as selected. For 0xFF8500A7 the
                    // low 24 bits give "color_8500A7".
                    if ((_selectionArray[_comboBoxOctaves.SelectedIndex, _comboBoxDevices.SelectedIndex, zoneIndex] & 0xFF000000) > 0)
                    {
                        _listBoxZones.SelectedItems.Add(_listBoxZones.Items[zoneIndex]);
                        colorRadioButtonString = "color_" + (_selectionArray[_comboBoxOctaves.SelectedIndex, _comboBoxDevices.SelectedIndex, zoneIndex] & 0xFFFFFF).ToString("X6");
                    }
                }

                // The radio button matches the last selected zone; if no button has that name, the
                // previous color stays checked.
                if (this.FindName(colorRadioButtonString) != null)
                {
                    ((RadioButton)this.FindName(colorRadioButtonString)).IsChecked = true;
                }
            }
        }

        private void _comboBoxDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0)
            {
                // The device being left must be saved before its zones leave the screen. The octave
                // handler, given no octave to leave, then shows the chosen device's zones.
                UpdateSelection(_comboBoxOctaves.SelectedIndex, _comboBoxDevices.Items.IndexOf(e.RemovedItems[0]));
                // Empty removed lists make the octave handler skip its own save and only redraw.
                _comboBoxOctaves_SelectionChanged(_comboBoxOctaves, new SelectionChangedEventArgs(e.RoutedEvent, new object[0], new object[0]));
            }
        }

        private void _colorRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            _selectedColorRadioButton = (RadioButton)sender;
        }


        /// <summary>
        /// Save color instance in the selection array
        /// </summary>
        /// <param name="octaveIndex">Octave reference point</param>
        /// <param name="deviceIndex">Device reference point</param>
        void UpdateSelection(int octaveIndex, int deviceIndex)
        {
            if (_selectedColorRadioButton != null)
            {
                for (int zoneIndex = 0; zoneIndex < _listBoxZones.Items.Count; zoneIndex++)
                {
                    if (_listBoxZones.SelectedItems.Contains(_listBoxZones.Items[zoneIndex]) == false)
                    {
                        _selectionArray[octaveIndex, deviceIndex, zoneIndex] = 0;
                    }
                    else
                    {
                        // A SolidColorBrush prints as "#AARRGGBB"; dropping '#' and parsing hex
                        // turns "#FF8500A7" into 0xFF8500A7, whose alpha marks the zone selected.
                        _selectionArray[octaveIndex, deviceIndex, zoneIndex] = uint.Parse(_selectedColorRadioButton.Background.ToString().Replace("#", ""), System.Globalization.NumberStyles.AllowHexSpecifier);
                    }
                }
            }
        }

        private void _buttonSelectAll_Click(object sender, RoutedEventArgs e)
        {
            _listBoxZones.SelectedItems.Clear();
            for (int zoneIndex = 0; zoneIndex < _listBoxZones.Items.Count; zoneIndex++)
            {
                // Writes the table directly rather than through UpdateSelection, so all zones of
                // the current octave and device get the checked color at once.
                _selectionArray[_comboBoxOctaves.SelectedIndex, _comboBoxDevices.SelectedIndex, zoneIndex] = uint.Parse(_selectedColorRadioButton.Background.ToString().Replace("#", ""), System.Globalization.NumberStyles.AllowHexSpecifier);
                _listBoxZones.SelectedItems.Add(_listBoxZones.Items[zoneIndex]);
            }
        }

        private void _buttonSetDefault_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first stores the current view and then makes the later change to 0 a real
            // change, so the octave handler redraws from the new defaults even if octave 0 was
            // already shown.
            _comboBoxOctaves.SelectedIndex = -1;
            for (int octaveIndex = 0; octaveIndex < _comboBoxOctaves.Items.Count; octaveIndex++)
            {
                for (int deviceIndex = 0; deviceIndex < _comboBoxDevices.Items.Count; deviceIndex++)
                {
                    for (int zoneIndex = 0; zoneIndex < _listBoxZones.Items.Count; zoneIndex++)
                    {
                        // Each octave takes its own default, the same for every device and zone.
                        _selectionArray[octaveIndex, deviceIndex, zoneIndex] = _defaultColorArray[octaveIndex];
                    }
                }
            }

            _comboBoxOctaves.SelectedIndex = 0;
        }

        #region Nested types region
        /// <summary>
        /// Values match the plugin id passed on the command line; any other id closes the dialog
        /// with false.
        /// </summary>
        enum enumPluginId
        {
            Windows_Media_Player = 1,
            Winamp = 2,
            iTunes = 3
        }

        #endregion Nested types region
    }
}
