/*
 * Unit tests of rules that need no server or rendering: password scoring, change-password
 * validation, and the CursorManager timeout and reset.
 */
using System.Threading.Tasks;
using PortalKontrahenta.Pages;
using PortalKontrahenta.Shared;
using PortalKontrahentaShared.Utils;
using Xunit;

namespace PortalKontrahenta.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Length gates the score: "Ab1!x" has all four kinds of character but only five of them,
        /// so it is VeryWeak. At eight characters, adding a digit and a symbol lifts "abcdefgh"
        /// from Weak to "abcdef1!" at Strong.
        /// </summary>
        [Theory]
        [InlineData("", PasswordScore.Blank)]
        [InlineData("Ab1!x", PasswordScore.VeryWeak)]
        [InlineData("abcdefgh", PasswordScore.Weak)]
        [InlineData("abcdef1!", PasswordScore.Strong)]
        [InlineData("Abcdefgh1!xyz", PasswordScore.VeryStrong)]
        public void PasswordScoreComesFromLengthAndKindsOfCharacters(string password, PasswordScore score)
        {
            Assert.Equal(score, PasswordUtils.CheckPasswordStrength(password));
        }

        [Fact]
        public void NewPasswordIsValidOnlyRepeatedAndAtLeastMedium()
        {
            // A password that is repeated correctly is still rejected here, because "abcdefgh"
            // scores only Weak.
            Assert.False(new ChangePasswordModel { NewPassword1 = "abcdefgh", NewPassword2 = "abcdefgh" }.IsValid);
            Assert.False(new ChangePasswordModel { NewPassword1 = "abcdefg1", NewPassword2 = "abcdefg2" }.IsValid);
            Assert.True(new ChangePasswordModel { NewPassword1 = "abcdefg1", NewPassword2 = "abcdefg1" }.IsValid);
        }

        [Fact]
        public async Task CursorTimesOutAndResets()
        {
            var cursor = new CursorManager();
            var changes = 0;
            cursor.StateHasChanged += (sender, e) => changes++;

            // The timeout is 50 ms. The loop polls every 20 ms for up to about two seconds, so a
            // slow machine does not fail the test.
            cursor.SetCursor(CursorType.Progress, 50);
            Assert.Equal("progress", cursor.CurrentCursor);
            for (var i = 0; i < 100 && cursor.CurrentCursor != null; i++)
                await Task.Delay(20);
            Assert.Null(cursor.CurrentCursor);
            // The count is two because one change notification comes from setting the cursor and
            // one from the timeout clearing it.
            Assert.Equal(2, changes);

            // Without a timeout the cursor stays until Unset clears it.
            cursor.SetCursor(CursorType.Wait);
            Assert.Equal("wait", cursor.CurrentCursor);
            cursor.SetCursor(CursorType.Unset);
            Assert.Null(cursor.CurrentCursor);
        }
    }
}
