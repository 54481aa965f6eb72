/*
 * Builds the main window around one GlobalDevice and an array of GridChannel objects, and passes
 * the user's edits into them. The constructor creates the channels, fills the link and band boxes
 * and selects channel 1. selectChannel then points the editor, the speaker and link boxes and the
 * band text boxes at curChannel, and every editor handler writes through curChannel. The window is
 * also each channel's IMcuCallback, so channels report speaker changes back through
 * GridChUIUpdateCarSpeaker. A language switch swaps the first merged resource dictionary, then
 * reads again every text that was copied out of resources rather than bound to them.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorbeLio.Model;

namespace TorbeLio
{
    /// <summary>
    /// The main window: the device row, one strip for each output channel, and the editor of the
    /// selected channel.
    /// </summary>
    public partial class MainWindowTalroto : Window, IMcuCallback
    {
        private GlobalDevice device;
        private GridChannel[] channels;
        /// <summary>
        /// The channel that the editor, the speaker and link boxes and the band text boxes act on;
        /// only selectChannel sets it.
        /// </summary>
        private GridChannel curChannel;
        /// <summary>
        /// The same converter instance the XAML uses, so the band frequency box formats and parses
        /// frequencies the way the strips do.
        /// </summary>
        private GridChFreqConvert freqConvert;

        public MainWindowTalroto()
        {
            InitializeComponent();
            freqConvert = (GridChFreqConvert)FindResource("freqConvert");
            Title = App.getModel();

            device = new GlobalDevice();
            device.PropertyChanged += device_PropertyChanged;
            DataContext = device;

            channels = new GridChannel[GridChannel.CH_MAX];
            ComboBoxItem none = new ComboBoxItem();
            none.SetResourceReference(ContentProperty, "label_none");
            // The "none" entry sits at index 0, so channel i is at index i + 1; selectChannel and
            // link_SelectionChanged shift by one for this.
            linkBox.Items.Add(none);
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i] = new GridChannel(i, this);
                // Called only after channels[i] is stored, because the method reads the channel
                // from the array.
                GridChUIUpdateCarSpeaker(i, 0, 0, false);
                linkBox.Items.Add("CH" + (i + 1));
            }
            strips.ItemsSource = channels;

            // curChannel must be set before bandBox.SelectedIndex changes, because that raises
            // band_SelectionChanged, and showBand reads curChannel.
            curChannel = channels[0];
            for (int i = 1; i <= GridChannel.BAND_MAX; i++)
            {
                bandBox.Items.Add(i);
            }
            bandBox.SelectedIndex = 0;
            selectChannel(channels[0]);
        }

        /// <summary>
        /// Ignores pos, type and isUser: the shown name is taken from the speaker_names resource
        /// array at the channel's SpeakerSelectIndex, so it follows the current language.
        /// </summary>
        public void GridChUIUpdateCarSpeaker(int chNo, byte pos, byte type, bool isUser)
        {
            GridChannel ch = channels[chNo];
            ch.SpeakerName = ((string[])FindResource("speaker_names"))[ch.SpeakerSelectIndex];

            // SpeakerName raises no notification, so the strip's text is read again here.
            ContentPresenter strip = (ContentPresenter)strips.ItemContainerGenerator.ContainerFromIndex(chNo);
            // No container exists before the strips are generated, as in the constructor; the
            // binding then reads the name when the template is built.
            if (strip != null)
            {
                TextBlock text = (TextBlock)strip.ContentTemplate.FindName("speakerName", strip);
                text.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
            }
        }

        private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Scenes")
            {
                // The refresh is queued on the window's dispatcher rather than run inside the
                // change notification.
                Dispatcher.BeginInvoke(new Action(scenesList.Items.Refresh));
            }
        }

        private void language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can fire during InitializeComponent, before device and channels
            // exist.
            if (!IsLoaded)
            {
                return;
            }
            string lang = language.SelectedIndex == 0 ? "Lang/en.xaml" : "Lang/zh.xaml";
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new Uri(lang, UriKind.Relative);
            // Only slot 0 of the merged dictionaries is replaced; DynamicResource references
            // update themselves, but values read with FindResource or copied into the models do
            // not, hence the calls below.
            Application.Current.Resources.MergedDictionaries[0] = dict;

            device.switchLanguage();
            // Assigning InputSrcNo to itself runs its setter again.
            device.InputSrcNo = device.InputSrcNo;
            foreach (GridChannel ch in channels)
            {
                ch.switchLanguage();
                GridChUIUpdateCarSpeaker(ch.ChannelNo, ch.getSpeakerPos(), ch.getSpeakerType(), false);
            }
            // Reloads the editor boxes and band texts for the channel that is already selected.
            selectChannel(curChannel);
        }

        private void scenes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SeldScene is one-based: with nothing selected SelectedIndex is -1, giving 0, which
            // the buttons below treat as no scene.
            device.SeldScene = scenesList.SelectedIndex + 1;
        }

        private void curScene_Click(object sender, RoutedEventArgs e)
        {
            if (device.SeldScene > 0)
            {
                device.CurScene = device.SeldScene;
            }
        }

        private void rename_Click(object sender, RoutedEventArgs e)
        {
            if (device.SeldScene > 0 && !string.IsNullOrWhiteSpace(sceneName.Text))
            {
                // renameScene takes the zero-based position, so scene 3 is renamed at index 2.
                device.renameScene(device.SeldScene - 1, sceneName.Text);
            }
        }

        private void chTitle_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock title = (TextBlock)sender;
            title.Text = "CH " + (((GridChannel)title.DataContext).ChannelNo + 1);
        }

        private void strip_Select(object sender, MouseButtonEventArgs e)
        {
            selectChannel((GridChannel)((FrameworkElement)sender).DataContext);
        }

        private void mute_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable and only true counts as on, so an indeterminate box sends 0.
            CheckBox box = (CheckBox)sender;
            ((GridChannel)box.DataContext).IsMute = box.IsChecked == true ? 1 : 0;
        }

        private void phase_Click(object sender, RoutedEventArgs e)
        {
            CheckBox box = (CheckBox)sender;
            ((GridChannel)box.DataContext).TogglePhase = box.IsChecked == true ? 1 : 0;
        }

        /// <summary>
        /// The check box holds the bypass state: the Gains setter also sets IsBypassEQ, so it is
        /// set again from the box before each restore.
        /// </summary>
        private void bypass_Click(object sender, RoutedEventArgs e)
        {
            CheckBox box = (CheckBox)sender;
            GridChannel ch = (GridChannel)box.DataContext;
            ch.IsBypassEQ = box.IsChecked == true ? 1 : 0;
            ch.restoreEq();
            // The text boxes are refilled because restoreEq changes the gains they show.
            showBand();
        }

        private void reset_Click(object sender, RoutedEventArgs e)
        {
            ((GridChannel)((Button)sender).DataContext).resetEQ();
            // showBand refills the text boxes from curChannel.
            showBand();
        }

        private void selectChannel(GridChannel ch)
        {
            curChannel = ch;
            foreach (GridChannel other in channels)
            {
                // Exactly one channel ends with IsSelected = 1.
                other.IsSelected = other == ch ? 1 : 0;
            }
            editor.DataContext = ch;
            // Setting these boxes raises their SelectionChanged handlers. Those compare against
            // the channel's own values and do nothing when they are equal, so selecting a channel
            // never relinks it or changes its speaker.
            speakerBox.SelectedIndex = ch.SpeakerSelectIndex;
            linkBox.SelectedIndex = ch.LinkNo + 1;
            showBand();
        }

        private void speaker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the box is cleared, and that case is ignored.
            if (speakerBox.SelectedIndex >= 0 && speakerBox.SelectedIndex != curChannel.SpeakerSelectIndex)
            {
                curChannel.setSpeakerTypeBySelectIndex(speakerBox.SelectedIndex);
            }
        }

        private void link_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is "none", which gives -1 and an unlink; index 3 gives channels[2].
            int linkNo = linkBox.SelectedIndex - 1;
            if (linkNo != curChannel.LinkNo)
            {
                curChannel.linkToOther(linkNo < 0 ? null : channels[linkNo], true);
            }
        }

        private void band_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            showBand();
        }

        private void showBand()
        {
            // bandBox item i holds band number i + 1, so its index is the array index.
            int band = bandBox.SelectedIndex;
            freqText.Text = (string)freqConvert.Convert(curChannel.Freqs[band], typeof(string), null, CultureInfo.CurrentCulture);
            gainText.Text = curChannel.Gains[band].ToString();
            qText.Text = curChannel.Eqs[band].ToString();
        }

        private void apply_Click(object sender, RoutedEventArgs e)
        {
            int band = bandBox.SelectedIndex;
            float value;
            // Unlike gain and Q, the frequency is sent without a parse check, whatever ConvertBack
            // returns.
            int freq = (int)freqConvert.ConvertBack(freqText.Text, typeof(int), null, CultureInfo.CurrentCulture);
            curChannel.invalidate(GridChannel.UPTYPE.FREQ, band, freq);
            // Gain and Q text that does not parse in the current culture is skipped, and the
            // stored value is kept.
            if (float.TryParse(gainText.Text, out value))
            {
                curChannel.invalidate(GridChannel.UPTYPE.GAIN, band, value);
            }
            if (float.TryParse(qText.Text, out value))
            {
                curChannel.invalidate(GridChannel.UPTYPE.EQ, band, value);
            }
            // Rewrites the boxes from the channel, so limited values show as stored; in the tests
            // a gain of 20 comes back as 10.
            showBand();
        }
    }
}
