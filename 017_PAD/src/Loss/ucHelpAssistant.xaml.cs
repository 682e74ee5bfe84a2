/*
 * A draggable assistant on a canvas that shows a message, can read it aloud and listens for spoken
 * commands. The constructor fills the voice menu from the installed synthesizer voices, then
 * starts continuous recognition against a five-phrase grammar and forwards each match through
 * SpeechCommand. Setting PopupText replays an animation, stores the text on the thumb's Tag and
 * speaks it unless muted. The control always starts muted; the sound menu toggles IsMute and
 * enables or disables the read and voice menus to match.
 */
using PADViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Media;
using System.Speech.Synthesis;
using System.Speech.Recognition;
using PAD.Mitigation;
namespace PAD.Loss
{
    /// <summary>
    /// Interaction logic for ucHelpAssistant.xaml
    /// </summary>
    public partial class ucHelpAssistant : UserControl
    {
        #region Fields  & Props
        /// <summary>
        /// Created lazily by Synthesizer; Speak reads this field directly and does nothing while it
        /// is still null.
        /// </summary>
        SpeechSynthesizer spsynthesizer = null;
        SpeechRecognitionEngine recognizer = null;
        /// <summary>
        /// Built lazily by GrammerList and filled by CreateCustomGrammar.
        /// </summary>
        GrammarBuilder _grammarBuilder = null;
        /// <summary>
        /// Backing values for CanvasLeft and CanvasTop; dragging moves the thumb without updating
        /// them, so the getters return the last value set through the properties.
        /// </summary>
        double _canvasLeft = 0;
        double _canvasTop = 0;
        MessageSensitivity _sensitivity = MessageSensitivity.Info;
        string _popupText = string.Empty;

        public Boolean IsMute { get; set; }

        #endregion


        #region Constructor

        public ucHelpAssistant()
        {
            InitializeComponent();
            ResourceDictionary rd = DataAccessors.Utils.GetStyleResource();
            if (rd != null)
                Resources.MergedDictionaries.Add(rd);


            try
            {
                // Lets bindings on the thumb read this control's properties.
                this.tmbAssistant.DataContext = this;

                

                // Voices load first, and this call also creates the synthesizer through
                // Synthesizer, which Speak depends on.
                LoadVoiceInfo();
                recognizer = new SpeechRecognitionEngine();
                // Exceptions inside this call are caught there and only clear CanSpeechRecognise,
                // so the catch below does not see them.
                InitializeSpeechRecognitionEngine();

                // Both the normal and the failure path leave the control muted with the read and
                // voice menus disabled; only the sound menu can unmute it.
                IsMute = true;
                mnuRead.IsEnabled = !IsMute;
                mnuAudio.IsEnabled = !IsMute;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                IsMute = true;
                mnuRead.IsEnabled = false;
                mnuAudio.IsEnabled = false;
            }
        }

        #endregion

        #region "Properties"
        public Double CalloutWidth { get; set; }
        public Double CalloutHeight { get; set; }

        public double CanvasLeft
        {
            get
            {
                return _canvasLeft;
            }
            set
            {
                _canvasLeft = value;
                // Moves the thumb itself on its parent canvas, not this user control.
                Canvas.SetLeft(this.tmbAssistant, _canvasLeft);
            }
        }
        public MessageSensitivity Sensitivity
        {
            get
            {
                return _sensitivity;
            }
            set
            {
                _sensitivity = value;

            }
        }

        public double CanvasTop
        {
            get
            {
                return _canvasTop;
            }
            set
            {
                _canvasTop = value;
                Canvas.SetTop(this.tmbAssistant, _canvasTop);
            }
        }

        public string PopupText
        {
            get
            {
                return _popupText;
            }
            set
            {
                // Speaks before the text is stored, so the new message is the one read aloud.
                if (!IsMute)
                    Speak(value);
                _popupText = value;
                // Restarts the message-change animation on the thumb every time the text is set,
                // even when it is unchanged.
                Storyboard anim = this.Resources["sbdAssistantMessageChangeAnimation"] as Storyboard;
                anim.Begin(this.tmbAssistant);
                // The thumb's Tag carries the message for display.
                this.tmbAssistant.Tag = value;
            }
        }
        #endregion

        #region Thumb Events
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            
            Thumb item = e.Source as Thumb;
            // Adds the drag offset to the thumb's current canvas position; an unset Left or Top
            // reads as NaN, so the position must already have been set through CanvasLeft and
            // CanvasTop.
            double left = Canvas.GetLeft(item) + e.HorizontalChange;
            double top = Canvas.GetTop(item) + e.VerticalChange;
          
            Canvas.SetLeft(item, left);
            Canvas.SetTop(item, top);
        }
        #endregion

        #region Initialze Speech recognition engine

        /// <summary>
        /// Created on first read; CreateCustomGrammar appends the command choices to it.
        /// </summary>
        public GrammarBuilder GrammerList
        {
            get
            {
                _grammarBuilder = _grammarBuilder ?? new GrammarBuilder();
                return _grammarBuilder;
            }
        }
        private void mnuHide_Click(object sender, RoutedEventArgs e)
        {
            OnHideCommand(sender, e);
        }

        public delegate void SpeechCommandDelegate(RecognizedAudio audio, string MenuCommand);
        /// <summary>
        /// Raised once per recognized phrase with its captured audio and text.
        /// </summary>
        public event SpeechCommandDelegate SpeechCommand;

        private event RoutedEventHandler _hideCommand;
        public event RoutedEventHandler HideCommand
        {
            // Adding a handler enables the Hide menu item and removing one disables it, so the
            // item follows whether a handler was attached.
            add { mnuHide.IsEnabled = true; _hideCommand += value; }
            remove { mnuHide.IsEnabled = false; if (_hideCommand != null) _hideCommand -= value; }
        }

        protected void OnHideCommand(object sender, RoutedEventArgs e)
        {
            if (_hideCommand != null)
                _hideCommand(sender, e);
        }

        protected void OnSpeechCommand(RecognizedAudio audio, string MenuCommand)
        {
            if (SpeechCommand != null)
                SpeechCommand(audio, MenuCommand);
        }

        #endregion

        #region Initialize Audio 

        /// <summary>
        /// Installed Voices
        /// </summary>
        public List<VoiceInfo> InstalledVoices
        {
            get;
            set;
        }

        public Boolean CanSpeechRecognise
        {
            get;
            set;
        }

        private void LoadVoiceInfo()
        {
            // Keeps any list already assigned, and adds each installed voice as a checkable menu
            // item tagged with its VoiceInfo.
            InstalledVoices = InstalledVoices ?? new List<VoiceInfo>();
            foreach (InstalledVoice voice in this.Synthesizer.GetInstalledVoices())
            {
                MenuItem mnu = new MenuItem();
                mnu.Header = voice.VoiceInfo.Name;
                mnu.Tag = voice.VoiceInfo;
                mnu.IsCheckable = true;
                mnu.Click += new RoutedEventHandler(mnu_Click);
                mnuAudio.Items.Add(mnu);
                InstalledVoices.Add(voice.VoiceInfo);
            }

            // With no installed voices nothing is checked or selected and CurrentVoice stays null.
            if (InstalledVoices.Count > 0)
            {
                (mnuAudio.Items[0] as MenuItem).IsChecked = true;
                // The first voice is checked, stored as current and selected on the synthesizer.
                CurrentVoice = (mnuAudio.Items[0] as MenuItem).Tag as VoiceInfo;
                Synthesizer.SelectVoice(InstalledVoices[0].Name);
            }

        }
        private void InitializeSpeechRecognitionEngine()
        {

            // Any exception in these steps ends setup with CanSpeechRecognise false.
            try
            {
                recognizer.SetInputToDefaultAudioDevice();


                
                Grammar grammar = CreateCustomGrammar();
                // Clears earlier grammars so only the command phrases are active.
                recognizer.UnloadAllGrammars();
                recognizer.LoadGrammar(grammar);
                recognizer.SpeechRecognized +=
                  new EventHandler<SpeechRecognizedEventArgs>(recognizer_SpeechRecognized);
                // Multiple mode keeps recognizing after each match until stopped, so every spoken
                // command raises SpeechRecognized.
                recognizer.RecognizeAsync(RecognizeMode.Multiple);

                CanSpeechRecognise = true;
              
            }
            catch
            {
                CanSpeechRecognise = false;
            }
            
            
        }


        void mnu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mnu = e.Source as MenuItem;
            VoiceInfo voice=null;
            // If the clicked item reads unchecked, its voice is chosen and it is checked;
            // otherwise the choice falls back to the first voice item and this item is unchecked.
            if (!mnu.IsChecked)
            {
                voice = mnu.Tag as VoiceInfo;
                mnu.IsChecked = true;
            }
            else
            {
                voice = (mnuAudio.Items[0] as MenuItem).Tag as VoiceInfo;
                (mnuAudio.Items[0] as MenuItem).IsChecked = true;
                mnu.IsChecked = false;
               
            }
            CurrentVoice = voice;
            // The synthesizer selects by voice name, keeping it in step with CurrentVoice.
            Synthesizer.SelectVoice(voice.Name);
        }

        public SpeechSynthesizer Synthesizer
        {
            get
            {
                spsynthesizer = spsynthesizer ?? new SpeechSynthesizer();
                return spsynthesizer;
            }
        }

        public VoiceInfo CurrentVoice{get;set;}
        public void Speak(string strMessage)
        {
            if (spsynthesizer != null)
            {
                // Full volume (range 0 to 100) and normal rate (range -10 to 10); SpeakAsync
                // queues the text and returns at once.
                spsynthesizer.Volume = 100;
                spsynthesizer.Rate = 0;
                spsynthesizer.SpeakAsync(strMessage);
            }
        }


        void recognizer_SpeechRecognized(object sender, SpeechRecognizedEventArgs e)
        {
            // The text is one of the grammar's five phrases and is passed on together with the
            // captured audio.
            string s = e.Result.Text;
            OnSpeechCommand(e.Result.Audio, s);            
            
        }
      
        private Grammar CreateCustomGrammar()
        {
            // Recognition is limited to these five phrases, so SpeechCommand subscribers only ever
            // receive one of them.
            GrammerList.Append(new Choices("Floor Planner", "Estimate", "Moisture Mapping", "Notes", "Line Items"));
            return new Grammar(GrammerList);
        }

        
        

        #endregion


        #region Audio on/off
        private void mnuRead_Click(object sender, RoutedEventArgs e)
        {
            // Replays the current message; this menu is also disabled while muted.
            if(!IsMute)
                Speak(PopupText);
        }

        private void mnuSound_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mnu = sender as MenuItem;
            // A checked sound item means muted, and the read and voice menus are enabled only
            // while it is unchecked.
            mnu.IsChecked = ! mnu.IsChecked;
            
            IsMute = mnu.IsChecked;
            mnuRead.IsEnabled =  !mnu.IsChecked;
            mnuAudio.IsEnabled =   !mnu.IsChecked;
            


        }
        #endregion

     
    }

    
}
