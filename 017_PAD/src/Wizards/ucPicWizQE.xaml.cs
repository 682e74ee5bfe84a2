using System.Windows.Controls;
using PADViewModel.Pictures;

namespace PAD.Wizards
{
    /// <summary>
    /// The pictures of the place that the picture model shows (a moisture point, a piece of equipment), in the
    /// quick-entry moisture and equipment screens; they fill lstPhotos with the model's pictures.
    /// </summary>
    public partial class ucPicWizQE : UserControl
    {
        public ucPicWizQE(PictureModel model, PredictADry.BizLogic.Loss loss)
        {
            InitializeComponent();
            Model = model;
            Loss = loss;
            DataContext = model;
        }

        #region Properties
        public PictureModel Model { get; private set; }

        public PredictADry.BizLogic.Loss Loss { get; set; }
        #endregion
    }
}
