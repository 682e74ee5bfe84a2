using System.Windows.Controls;
using PADViewModel;

namespace PAD.Wizards
{
    /// <summary>
    /// The quick picture panel of a thing of a loss (a piece of equipment, a moisture point): the list of its
    /// pictures, whose source the host sets from the picture model. Only what the equipment screen uses.
    /// </summary>
    public partial class ucPicWizQE : UserControl
    {
        public ucPicWizQE(PictureModel model, PredictADry.BizLogic.Loss loss)
        {
            Model = model;
            Loss = loss;
            lstPhotos = new ListBox { DisplayMemberPath = "ImageName" };
            Content = lstPhotos;
            DataContext = model;
        }

        public PictureModel Model { get; private set; }

        public PredictADry.BizLogic.Loss Loss { get; set; }

        public ListBox lstPhotos { get; private set; }
    }
}
