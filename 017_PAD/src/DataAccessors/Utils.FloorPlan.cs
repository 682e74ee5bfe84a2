using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Xml.Linq;

namespace PAD.DataAccessors
{
    public static partial class Utils
    {
        #region Sketch pad
        /// <summary>
        /// The strokes of a sketch, with the size of its canvas, as XML (the strokes in Ink Serialized Format, Base64).
        /// </summary>
        public static string Serialize(StrokeCollection strokes, double width, double height)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                strokes.Save(stream);
                return new XElement("Sketch", new XAttribute("Width", width), new XAttribute("Height", height),
                    Convert.ToBase64String(stream.ToArray())).ToString();
            }
        }

        /// <summary>
        /// Puts the strokes of a sketch that Serialize wrote onto the canvas and lays the canvas out to the saved size.
        /// </summary>
        public static void DeSerialize(string data, InkCanvas canvas)
        {
            XElement sketch = XElement.Parse(data);
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(sketch.Value)))
                canvas.Strokes.Add(new StrokeCollection(stream));
            canvas.Width = (double)sketch.Attribute("Width");
            canvas.Height = (double)sketch.Attribute("Height");
            canvas.Measure(new Size(canvas.Width, canvas.Height));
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
