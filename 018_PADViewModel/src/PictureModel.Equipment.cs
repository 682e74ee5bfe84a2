using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using PADViewModel.Pictures;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The pictures of one thing of a loss (a piece of equipment, a moisture point): those of the picture store
    /// (ImageUtils) whose parent is the current tree item. Only what the equipment screen uses.
    /// </summary>
    public partial class PictureModel : ViewModelBase
    {
        private ObservableCollection<CameraImage> _imageList;
        private ICollectionView _imageListview;

        public PictureModel(Loss currentLoss, DataManager manager) : base(currentLoss, manager) { }

        public object CurrentImage { get; set; }

        public PhotoTree CurrentTreeItem { get; set; }

        public string MoisturePointId { get; set; }

        /// <summary>The tags a picture can be given.</summary>
        public List<string> Tags
        {
            get { return new List<string> { "General" }; }
        }

        public object SelectedTag { get; set; }

        /// <summary>The pictures of the current parent (ImageUtils' camera parent); read again after null.</summary>
        public ObservableCollection<CameraImage> ImageList
        {
            get { return _imageList ?? (_imageList = new ObservableCollection<CameraImage>(PADDataManager.ImageUtils.CameraImages)); }
            set { _imageList = value; _imageListview = null; OnPropertyChanged("ImageList"); }
        }

        public ICollectionView ImageListview
        {
            get { return _imageListview ?? (_imageListview = CollectionViewSource.GetDefaultView(ImageList)); }
        }
    }
}
