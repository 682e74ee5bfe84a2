/*
 * Drives a CImageControl subclass with mouse events made in code. It checks the stroke text, the
 * count of SignatureUpdate events, the line list and the total it builds from two strokes, and
 * then checks that Clear empties the lines.
 */
using System.Windows.Forms;
using BFSignatureControls.ImageUtils;
using Xunit;

namespace BFSignatureControls.ImageUtils.Tests
{
    public class CImageControlTests
    {
        /// <summary>The pad as wndSignature hosts it; the mouse reaches it as the form would send it.</summary>
        private class SignaturePad : CImageControl
        {
            /// <summary>
            /// kind picks the handler: 0 is a press, 1 a move, and any other value a release. Each
            /// event carries a click count of 1 and no wheel delta.
            /// </summary>
            public void Mouse(MouseButtons button, int x, int y, int kind)
            {
                var e = new MouseEventArgs(button, 1, x, y, 0);
                if (kind == 0) OnMouseDown(e);
                else if (kind == 1) OnMouseMove(e);
                else OnMouseUp(e);
            }
        }

        [Fact]
        public void StrokesAreRecordedAndClearEmptiesTheDrawing()
        {
            using (var pad = new SignaturePad())
            {
                int updates = 0;
                pad.SignatureUpdate += (s, e) => updates++;
                pad.Clear();

                pad.Mouse(MouseButtons.Left, 10, 12, 0);
                pad.Mouse(MouseButtons.Left, 20, 22, 1);
                pad.Mouse(MouseButtons.Left, 30, 32, 2);
                pad.Mouse(MouseButtons.Left, 5, 6, 0);
                pad.Mouse(MouseButtons.Left, 7, 8, 2);

                // Each stroke is written as its index, '#', each point followed by '$', and a
                // closing '*'. The first stroke keeps its press point 10,12 and its move point
                // 20,22, and the second keeps only its press point 5,6. The release points 30,32
                // and 7,8 do not appear.
                Assert.Equal("0#10,12$20,22$*1#5,6$*", pad.DrawingsDetails);
                Assert.Equal(2, updates);
                Assert.Equal(2, pad.Lines.Count);
                Assert.Equal(2L, pad.TotalLineCount);

                pad.Clear();
                Assert.Empty(pad.Lines);
            }
        }
    }
}
