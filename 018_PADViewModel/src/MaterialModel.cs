/*
 * Backs a material worksheet screen. It lists the user's worksheets, shows the materials of the
 * selected one, and writes the checked materials back as worksheet details. Worksheets, materials
 * and units each load the first time their property is read and stay cached until cleared. Loading
 * the worksheets selects the first one, and every worksheet change empties the material cache, so
 * the next read of Materials rebuilds the list for the new sheet. Saving reports its result
 * through the Invoker callback.
 */
namespace PADViewModel
{
    using PAD.Mitigation;
    using PredictADry.BizLogic;
    using PredictADry.BizLogic.PredictADryDataModel;
    using PredictADry.GlobalShare;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Input;

    public class MaterialModel : ViewModelBase
    {
        #region constructor
        public MaterialModel(MessageInvoker invoker, Loss currentLoss, DataManager dmanager) : base(currentLoss, dmanager)
        {
            this.Invoker = invoker;
        }

        /// <summary>
        /// Signature of the callback used to report messages, such as the save confirmation,
        /// together with a sensitivity level.
        /// </summary>
        public delegate void MessageInvoker(string message, MessageSensitivity sensitivity);
        
        public MaterialModel.MessageInvoker Invoker { get; set; }

        /// <summary>
        /// Does nothing when no callback is attached, so saving still works without an invoker.
        /// </summary>
        private void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (this.Invoker != null)
                this.Invoker(message, sensitivity);
        }

        #endregion

        #region Properties

        private MaterialWorksheetMaster _currentWorkSheet = null;

        private ObservableCollection<MaterialWorksheetMaster> _worksheetitems;
        public ObservableCollection<MaterialWorksheetMaster> WorkSheetItems
        {
            get 
            {
                    // The null check means the database is queried only on the first read.
                    _worksheetitems = _worksheetitems ?? this.LoadWorkSheets();
                    return _worksheetitems;
                }
        }

        private ObservableCollection<MaterialWorksheetMaster> LoadWorkSheets()
        {
            var worksheets = new ObservableCollection<MaterialWorksheetMaster>();
            var worksheetMasters = new MaterialWorksheetMasters(UserData.FranId,UserData.PrimaryAccount,PADDataManager.DBFactory);
            worksheets.AddRange(worksheetMasters);
            // Assigning through the setter also clears Materials and raises the change notices; an
            // empty result leaves CurrentWorkSheet null.
            if (worksheets.Count > 0)
                this.CurrentWorkSheet = worksheets[0];
            return worksheets;
        }

        public MaterialWorksheetMaster CurrentWorkSheet
        {
            get { return _currentWorkSheet; }
            set
            {
                OnPropertyChanging("CurrentWorkSheet");
                _currentWorkSheet = value;
                // Clearing the cache makes the next Materials read call LoadMaterials for the new
                // sheet, and the setter raises Materials so bound views read it again.
                this.Materials = null;
                OnPropertyChanged("CurrentWorkSheet");
            }
        }

        private ObservableCollection<MatMaster> _materials; 
        public ObservableCollection<MatMaster> Materials
        {
            get 
            {
                    _materials = _materials ?? this.LoadMaterials();
                    return _materials;
                }
            set
            {
                _materials = value;
                OnPropertyChanged("Materials");
            }
        }

        private ObservableCollection<MatMaster> LoadMaterials()
        {
            // With no worksheet selected the result is null, and null is not cached, so every read
            // tries the load again.
            if (this.CurrentWorkSheet == null)
                return null;
            var matMasterItems= new ObservableCollection<MatMaster>();
            var matDetails = this.CurrentWorkSheet.WorksheetDetails;
            // One unit list is built per load and shared by all materials in it.
            var materialUnitMasters=new MaterialUnitMasters(PADDataManager.DBFactory);
            try
            {
                foreach (var item in matDetails)
                {
                    var material = item.Material;
                    material.Units = materialUnitMasters;
                    material.LoadCurrentUnit();
                    material.WorksheetDetailId = item.WorkSheetDetailId;
                    matMasterItems.Add(material);
                }
            }
            catch (Exception ex)
            {
                // A failure part way through is written to debug output and reported, and no list
                // is returned, so nothing partial is cached or saved.
                Debug.Write(ex.Message);
                OnInvokeMessage(ex.Message, MessageSensitivity.Information);
                return null;
            }
            return matMasterItems;
        }

        private ObservableCollection<MaterialUnitMaster> _materialunits; 
        public ObservableCollection<MaterialUnitMaster> MaterialUnits
        {
            get 
            {
                // Uses its own MaterialUnitMasters query, separate from the list attached to each
                // material.
                _materialunits = _materialunits ?? this.LoadUnits();
                return _materialunits;
            }
            set
            {
                _materialunits = value;
                OnPropertyChanged("MaterialUnits");
            }
        }

        private ObservableCollection<MaterialUnitMaster> LoadUnits()
        {
            var units = new ObservableCollection<MaterialUnitMaster>();
            units.AddRange(new MaterialUnitMasters(PADDataManager.DBFactory));
            return units;
        }

        #endregion

        #region Commands

        private ICommand saveMaterials;
        public ICommand SaveMaterials
        {
            get
            {
                saveMaterials=saveMaterials ?? new DelegateCommand(OnSaveMaterials);
                return saveMaterials;
            }
        }

        private void OnSaveMaterials()
        {
            // Only materials ticked in the view are written, and unchecked ones keep their stored
            // detail values.
            var materials = Materials;
            if (materials == null)
                return;
            var selectedMaterials = materials.Where(item=>item.IsChecked);
            foreach (var material in selectedMaterials)
            {
                var detail = material.Detail;
                detail.Quantity = Convert.ToDecimal(material.Quantity);
                detail.Used = Convert.ToDecimal(material.Used);
                detail.MaterialId = material.MaterialId;
                detail.WorksheetId = material.WorksheetDetailId;
                var unit = material.MaterialUnit;
                // When no unit is chosen, the detail keeps the UnitId it already had.
                if (unit != null)
                    detail.UnitId = unit.Id;
                detail.Save();
            }
            // Reached only if every save above completed without throwing.
            OnInvokeMessage("Items successfully saved",MessageSensitivity.Information);
        }
        #endregion
    }
}
