/*
 * Runs a property's value as a parameterless delegate when the user opens its modal editor in a
 * property grid, then hands the same value back unchanged. The editor service is fetched from the
 * provider, and the delegate runs only if that service exists and the value is not null.
 */
using System;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class ActionInvokerEditor : UITypeEditor
    {
        IWindowsFormsEditorService editorService;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (provider != null)
                editorService = provider.GetService(typeof(IWindowsFormsEditorService))
                    as IWindowsFormsEditorService;
            if (editorService != null)
            {
                if (value != null)
                {
                    // The value is cast with as, so anything other than an Action becomes null
                    // before the call.
                    Action a = value as Action;
                    a();
                }
            }
            return value;
        }

        /// <summary>
        /// Modal style makes the property grid show an ellipsis button, whose click calls
        /// EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
