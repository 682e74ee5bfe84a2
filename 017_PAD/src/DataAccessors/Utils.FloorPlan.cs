using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;

namespace PAD.DataAccessors
{
    public static partial class Utils
    {
        #region Sketch pad
        /// <summary>
        /// The strokes of a sketch as the XAML of a canvas of the given size that holds only them (XamlReader loads it
        /// back as an InkCanvas).
        /// </summary>
        public static string Serialize(StrokeCollection strokes, double width, double height)
        {
            return XamlWriter.Save(new InkCanvas { Strokes = strokes.Clone(), Width = width, Height = height });
        }

        /// <summary>
        /// Puts the strokes of a saved canvas (its XAML) onto the canvas and lays the canvas out to the saved size.
        /// </summary>
        public static void DeSerialize(string xaml, InkCanvas canvas)
        {
            InkCanvas saved = (InkCanvas)XamlReader.Parse(xaml);
            canvas.Strokes.Add(saved.Strokes);
            canvas.Width = saved.Width;
            canvas.Height = saved.Height;
            canvas.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        }
        #endregion

        #region Class and category
        /// <summary>
        /// Sets the class factor of the current loss's chambers again from their rooms' classes.
        /// </summary>
        public static void ResetAllClassFactors()
        {
            PADDataManager.DataUtil.ChamberUtil.ResetClassFactors(PADDataManager.DataUtil.LossExplorer.CurrentLoss.GlobalId);
        }

        /// <summary>
        /// Gives the loss the highest class and category of its rooms.
        /// </summary>
        public static void SetLossMaxClassCatValue(PredictADry.BizLogic.Loss loss)
        {
            PADDataManager.DataUtil.LossExplorer.SetLossMaxClassCatValue(loss);
        }
        #endregion
    }
}
