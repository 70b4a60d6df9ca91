/*
 * Renders a contact form for signed-in users and sends what they enter to the API as a
 * SendContactMessageRequest. BuildRenderTree draws either a thank-you note, once MessageSent is
 * set, or an EditForm bound to ContactMessageModel with a message-type select, a subject field and
 * a body field. A valid submit runs SendMessage, which raises DataLoading around the API call so
 * the submit button is disabled and shows a spinner. A null API result keeps the entered values
 * and sets ErrorMessage, which appears as a warning under the form.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using PortalKontrahenta.ApiService;
using PortalKontrahentaShared.RequestModel;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace PortalKontrahenta.Pages
{
  /// <summary>
  /// Only authenticated users can reach this page, which is served at /contact.
  /// </summary>
  [Authorize]
  [Route("/contact")]
  public class ContactForm : ComponentBase
  {
    [Inject] IApiService ApiService { get; set; }
    /// <summary>
    /// The single model that the EditForm and all three inputs bind to. After a successful send it
    /// is swapped for a fresh instance, so any later render starts with empty fields.
    /// </summary>
    private SendContactMessageRequest ContactMessageModel { get; set; } = new SendContactMessageRequest();
    private bool DataLoading { get; set; }
    /// <summary>
    /// Once true, the render shows only the heading and the thank-you note. Nothing in this class
    /// sets it back to false.
    /// </summary>
    private bool MessageSent { get; set; }
    /// <summary>
    /// An empty string means no alert is drawn.
    /// </summary>
    private string ErrorMessage { get; set; } = string.Empty;
    /// <summary>
    /// Runs only from OnValidSubmit, so EditForm validation has already passed. Any non-null API
    /// result counts as success. An exception from the API propagates, but the finally block still
    /// clears DataLoading.
    /// </summary>
    private async Task SendMessage()
    {
      try
      {
        // Set before the await so the re-render that follows the event handler's synchronous part
        // shows the disabled button and spinner while the request is in flight.
        DataLoading = true;

        if (await ApiService.SendContactMessage(ContactMessageModel) != null)
        {
          ContactMessageModel = new SendContactMessageRequest();
          MessageSent = true;
        }
        else
        {
          // ErrorMessage is not cleared after a later success, but the thank-you branch returns
          // before the alert is drawn.
          ErrorMessage = "Nie udało się wysłać wiadomośći, proszę spróbować później.";
          // Leaving here still runs the finally block, so DataLoading is reset on the failure path
          // too.
          return;
        }
      }
      finally
      {
        DataLoading = false;
      }
    }

    /// <summary>
    /// Sequence numbers are fixed literals for each call site, not running counters. The option
    /// loop reuses 30 to 32 for every option, and the renderer's diffing relies on these numbers
    /// staying the same from render to render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      builder.AddMarkupContent(0, "<h3>Formularz kontaktowy</h3>");
      // Early return: the form, the button and any error alert are left out entirely.
      if (MessageSent)
      {
        builder.AddMarkupContent(83, "<p class=\"lead\">Dziękujemy, Twoja wiadomość została wysłana!</p>");
        return;
      }

      builder.AddMarkupContent(1, "<p class=\"lead\">Zapraszamy do kontaktu z naszym działem obsługi za pomocą poniższego formularza</p>\r\n    ");
      builder.OpenElement(2, "div");
      builder.AddAttribute(3, "class", "container");
      builder.OpenElement(4, "div");
      builder.AddAttribute(5, "class", "row");
      builder.OpenComponent<EditForm>(6);
      builder.AddAttribute(7, "role", "form");
      builder.AddAttribute(8, "id", "contact-form");
      builder.AddAttribute(9, "class", "contact-form");
      // Passing this as the receiver makes the component re-render when SendMessage finishes.
      builder.AddAttribute(10, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SendMessage));
      builder.AddAttribute(11, "Model", ContactMessageModel);
      // The EditContext argument goes unused; every input binds straight to ContactMessageModel.
      builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
      {
        formBuilder.OpenElement(13, "div");
        formBuilder.AddAttribute(14, "class", "row mt-2");
        formBuilder.OpenElement(15, "div");
        formBuilder.AddAttribute(16, "class", "col-md-12");
        formBuilder.OpenElement(17, "div");
        formBuilder.AddAttribute(18, "class", "form-group");
        formBuilder.OpenComponent<InputSelect<PortalKontrahentaMessageType?>>(19);
        formBuilder.AddAttribute(20, "class", "form-control");
        formBuilder.AddAttribute(21, "name", "Type");
        formBuilder.AddAttribute(22, "autocomplete", "off");
        formBuilder.AddAttribute(23, "id", "Type");
        formBuilder.AddAttribute(24, "required", true);
        formBuilder.AddAttribute(25, "Value", ContactMessageModel.MessageType);
        // Value, ValueChanged and ValueExpression together form the two-way binding that
        // InputSelect needs. ValueExpression names the model property that validation works
        // against.
        formBuilder.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<PortalKontrahentaMessageType?>(this, value => ContactMessageModel.MessageType = value));
        formBuilder.AddAttribute(27, "ValueExpression", (Expression<Func<PortalKontrahentaMessageType?>>)(() => ContactMessageModel.MessageType));
        formBuilder.AddAttribute(28, "ChildContent", (RenderFragment)(optionsBuilder =>
        {
          // An empty, selected and disabled placeholder, so the nullable MessageType stays null
          // until the user picks a real option.
          optionsBuilder.AddMarkupContent(29, "<option value selected disabled>Wybierz cel kontaktu...</option>");
          // One option per enum member. Its value is the member itself and its label is the name
          // with underscores turned into spaces, so a member named A_B would show as "A B".
          foreach (var e in Enum.GetValues(typeof(PortalKontrahentaMessageType)))
          {
            optionsBuilder.OpenElement(30, "option");
            optionsBuilder.AddAttribute(31, "value", e);
            optionsBuilder.AddContent(32, e.ToString().Replace("_", " "));
            optionsBuilder.CloseElement();
          }
        }));
        formBuilder.CloseComponent();
        formBuilder.CloseElement();
        formBuilder.CloseElement();
        formBuilder.CloseElement();
        formBuilder.AddMarkupContent(33, "\r\n                ");

        formBuilder.OpenElement(34, "div");
        formBuilder.AddAttribute(35, "class", "row mt-2");
        formBuilder.OpenElement(36, "div");
        formBuilder.AddAttribute(37, "class", "col-md-12");
        formBuilder.OpenElement(38, "div");
        formBuilder.AddAttribute(39, "class", "form-group");
        formBuilder.OpenComponent<InputText>(40);
        formBuilder.AddAttribute(41, "type", "text");
        formBuilder.AddAttribute(42, "class", "form-control");
        formBuilder.AddAttribute(43, "name", "Subject");
        formBuilder.AddAttribute(44, "autocomplete", "off");
        formBuilder.AddAttribute(45, "id", "Subject");
        formBuilder.AddAttribute(46, "placeholder", "Temat wiadomości");
        formBuilder.AddAttribute(47, "required", true);
        formBuilder.AddAttribute(48, "Value", ContactMessageModel.MessageTitle);
        formBuilder.AddAttribute(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ContactMessageModel.MessageTitle = value));
        formBuilder.AddAttribute(50, "ValueExpression", (Expression<Func<string>>)(() => ContactMessageModel.MessageTitle));
        formBuilder.CloseComponent();
        formBuilder.CloseElement();
        formBuilder.CloseElement();
        formBuilder.CloseElement();
        formBuilder.AddMarkupContent(51, "\r\n                ");

        formBuilder.OpenElement(52, "div");
        formBuilder.AddAttribute(53, "class", "row mt-2");
        formBuilder.OpenElement(54, "div");
        formBuilder.AddAttribute(55, "class", "col-md-12");
        formBuilder.OpenElement(56, "div");
        formBuilder.AddAttribute(57, "class", "form-group");
        formBuilder.OpenComponent<InputTextArea>(58);
        formBuilder.AddAttribute(59, "class", "form-control textarea");
        formBuilder.AddAttribute(60, "rows", "3");
        formBuilder.AddAttribute(61, "name", "Message");
        formBuilder.AddAttribute(62, "id", "Message");
        formBuilder.AddAttribute(63, "placeholder", "Treść wiadomości");
        formBuilder.AddAttribute(64, "required", true);
        formBuilder.AddAttribute(65, "Value", ContactMessageModel.MessageContents);
        formBuilder.AddAttribute(66, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ContactMessageModel.MessageContents = value));
        formBuilder.AddAttribute(67, "ValueExpression", (Expression<Func<string>>)(() => ContactMessageModel.MessageContents));
        formBuilder.CloseComponent();
        formBuilder.CloseElement();
        formBuilder.CloseElement();
        formBuilder.CloseElement();
        formBuilder.AddMarkupContent(68, "\r\n                ");

        formBuilder.OpenElement(69, "div");
        formBuilder.AddAttribute(70, "class", "row mt-2");
        formBuilder.OpenElement(71, "div");
        formBuilder.AddAttribute(72, "class", "col-md-12");
        formBuilder.OpenElement(73, "button");
        formBuilder.AddAttribute(74, "type", "submit");
        formBuilder.AddAttribute(75, "class", "btn btn-lg btn-primary btn-block pull-right");
        // Disabling the button while a send is pending blocks a second submit of the same model.
        formBuilder.AddAttribute(76, "disabled", DataLoading);
        if (DataLoading)
        {
          formBuilder.AddMarkupContent(77, "<span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span>");
        }
        formBuilder.AddMarkupContent(78, "                            Wyślij wiadomość\r\n                        ");
        formBuilder.CloseElement();
        formBuilder.CloseElement();
        formBuilder.CloseElement();
      }));
      builder.CloseComponent();
      // Drawn inside the row div, just after the EditForm component.
      if (!string.IsNullOrEmpty(ErrorMessage))
      {
        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "class", "alert alert-warning");
        builder.AddAttribute(81, "role", "alert");
        builder.AddContent(82, ErrorMessage);
        builder.CloseElement();
      }
      // These two closes match the container and row divs opened before the EditForm.
      builder.CloseElement();
      builder.CloseElement();
    }
  }
}
