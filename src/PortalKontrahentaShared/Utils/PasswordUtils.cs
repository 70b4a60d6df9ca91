/*
 * Grades a password from Blank to VeryStrong by its length and by how many character kinds it
 * uses.
 */
using System;
using System.Linq;

namespace PortalKontrahentaShared.Utils
{
    /// <summary>
    /// Order matters, because the score is cast straight to this enum: Blank is 0 and VeryStrong is
    /// 5.
    /// </summary>
    public enum PasswordScore
    {
        Blank,
        VeryWeak,
        Weak,
        Medium,
        Strong,
        VeryStrong
    }

    public static class PasswordUtils
    {
        /// <summary>
        /// Scores a password by its length and the kinds of characters in it (lower case, upper case, digits, others)
        /// </summary>
        public static PasswordScore CheckPasswordStrength(string password)
        {
            if (string.IsNullOrEmpty(password))
                return PasswordScore.Blank;
            if (password.Length < 6)
                return PasswordScore.VeryWeak;

            // One point for each kind present, at most four. For example, "abc123!" has lower
            // case, digits and another character, so it gets 3, which is Medium.
            int score = new[]
            {
                password.Any(char.IsLower),
                password.Any(char.IsUpper),
                password.Any(char.IsDigit),
                password.Any(c => !char.IsLetterOrDigit(c))
            }.Count(kind => kind);

            // The length bonuses can raise the total to 6, which the cap cuts to 5. For example,
            // "Abcdef12" gets 3 kinds plus 1 for length 8, giving 4, which is Strong.
            if (password.Length >= 8)
                score++;
            if (password.Length >= 12)
                score++;

            return (PasswordScore)Math.Min(score, (int)PasswordScore.VeryStrong);
        }
    }
}
