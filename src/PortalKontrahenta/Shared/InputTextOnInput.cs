/*
 * Renders an InputText input that pushes each value on the oninput event rather than on change, so
 * CurrentValueAsString parsing and validation run on every keystroke.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace PortalKontrahenta.Shared
{
    public class InputTextOnInput : InputText
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            // Added first so the class and value set below replace any caller attributes with the
            // same names.
            builder.AddMultipleAttributes(1, AdditionalAttributes);
            builder.AddAttribute(2, "class", CssClass);
            builder.AddAttribute(3, "value", CurrentValue);
            builder.AddAttribute(4, "oninput",
                EventCallback.Factory.CreateBinder<string>(
                    this, __value => CurrentValueAsString = __value,
                    CurrentValueAsString));
            builder.CloseElement();
        }
    }
}
