/*
 * Presents mitigation steps as buttons and reports a click through SelectionChanged, identifying
 * the step by the text shown on the clicked button rather than by the button itself.
 */
using PADViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PAD.Loss
{
    /// <summary>
    /// Interaction logic for ucMitigationSteps.xaml
    /// </summary>
    public partial class ucMitigationSteps : UserControl
    {

        #region EventHandlers
        /// <summary>
        /// Subscribers receive this control as sender and the button caption as the selected step.
        /// </summary>
        public delegate void StepSelectionDelegate(UIElement sender, string SelectedButton);
        public event StepSelectionDelegate SelectionChanged;
        #endregion

        #region EventTriggers
        public virtual void OnStepSelectionChanged(string SelectedButton)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, SelectedButton);
        }
        #endregion

        #region Constructor
        public ucMitigationSteps()
        {
            InitializeComponent();
            ResourceDictionary rd = DataAccessors.Utils.GetStyleResource();
            if (rd != null)
                Resources.MergedDictionaries.Add(rd);

          
        }
        #endregion

        private void ButtonStep_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                // The caption comes from the TextBlock that FindVisualChild locates inside the
                // button, so each step button's content needs a TextBlock holding its name.
                TextBlock text = DataAccessors.Utils.FindVisualChild<TextBlock>(button);
                OnStepSelectionChanged(text.Text);
            }
        }
    }
}
