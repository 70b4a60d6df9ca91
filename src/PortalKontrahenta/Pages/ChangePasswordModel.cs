/*
 * Holds the fields of a password-change form and scores the first new password, giving a colour
 * and label for that score. IsValid needs a non-blank new password, a matching repeat and enough
 * strength. The score, colour and label are worked out again on every read.
 */
using PortalKontrahentaShared.Utils;
using System.ComponentModel.DataAnnotations;

namespace PortalKontrahenta.Pages
{
    public class ChangePasswordModel
    {
        [Required]
        public string OldPassword { get; set; }

        private string _NewPassword1 = string.Empty;

        [Required]
        public string NewPassword1
        {
            get => _NewPassword1;
            set => _NewPassword1 = value;

        }

        [Required]
        public string NewPassword2 { get; set; }

        /// <summary>
        /// Passes only scores at or above Medium in PasswordScore's numeric order, so Medium,
        /// Strong and VeryStrong succeed. OldPassword plays no part here and is checked only by its
        /// Required attribute.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(NewPassword1) && NewPassword2 == NewPassword1 && PasswordUtils.CheckPasswordStrength(NewPassword1) >= PasswordScore.Medium;

        public PasswordScore CurrentStrength => string.IsNullOrWhiteSpace(NewPassword1) ? PasswordScore.Blank : PasswordUtils.CheckPasswordStrength(NewPassword1);

        public string CurrentStrengthColor
            => CurrentStrength switch
        {
            PasswordScore.Blank => "#A7A49E",
            PasswordScore.VeryWeak => "#A7A49E",
            PasswordScore.Weak => "#832533",
            PasswordScore.Medium => "#F1C74F",
            PasswordScore.Strong => "#799CBF",
            PasswordScore.VeryStrong => "#1B6E1B",
            _ => "#000000",
        };

        public string CurrentStrengthText
            => CurrentStrength switch
        {
            PasswordScore.Blank => "Brak",
            PasswordScore.VeryWeak => "Bardzo słabe",
            PasswordScore.Weak => "Słabe",
            PasswordScore.Medium => "Średnie",
            PasswordScore.Strong => "Silne",
            PasswordScore.VeryStrong => "Bardzo silne",
            _ => string.Empty,
        };
    }
}
