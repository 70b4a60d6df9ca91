/*
 * Code-behind for the password change page. It sends the old password and NewPassword1 to the API.
 * The server's message is shown as info on success and as an error on refusal, and a fixed message
 * is shown when the call gives null. DataLoading stays true for the whole call and is cleared in
 * finally, even if the call throws.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using PortalKontrahenta.ApiService;
using PortalKontrahentaShared.RequestModel;

namespace PortalKontrahenta.Pages
{
    public partial class ChangePassword
    {
        [Inject]
        private IApiService ApiService { get; set; }

        private ChangePasswordModel PasswordModel { get; set; } = new ChangePasswordModel();
        private bool DataLoading { get; set; }
        private string InfoMessage { get; set; } = string.Empty;
        private string ErrorMessage { get; set; } = string.Empty;

        private async Task PerformChangePassword()
        {
            try
            {
                DataLoading = true;
                InfoMessage = string.Empty;
                // Cleared before each attempt so that a message from an earlier attempt does not
                // remain.
                ErrorMessage = string.Empty;

                var result = await ApiService.ChangePassword(new ChangePasswordRequest()
                {
                    OldPassword = PasswordModel.OldPassword,
                    NewPassword = PasswordModel.NewPassword1
                });

                if (result != null && result.Success)
                {
                    InfoMessage = result.Message;
                    // Replacing the model empties the form fields after a successful change.
                    PasswordModel = new ChangePasswordModel();
                }
                else if (result != null && !result.Success)
                {
                    ErrorMessage = result.Message;
                }
                else
                {
                    // PortalApiService gives null for any non-success status, so a rejected
                    // request also ends up here.
                    ErrorMessage = "Brak odpowiedzi z serwera, prosimy spróbować później...";
                }
            }
            finally
            {
                DataLoading = false;
            }
        }
    }
}
