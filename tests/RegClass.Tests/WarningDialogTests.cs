using Xunit;

namespace RegClass.Tests
{
    public class WarningDialogTests : HostTest
    {
        [Theory]
        [InlineData(DlgMode.T1, "500x200 | Obtain license from | www.vendor.example | Text | [Load license file] | [Continue with unlicensed version]")]
        [InlineData(DlgMode.T2, "500x200 | Obtain license from | www.vendor.example | Text | [Continue with unlicensed version]")]
        [InlineData(DlgMode.T3, "500x200 | Obtain additional license from | www.vendor.example | Text | [Load a different license file] | [Continue with unlicensed version]")]
        [InlineData(DlgMode.T4, "500x250 | Obtain new license from | www.vendor.example | Text | [Load a different license file] | [Continue with actual license]")]
        [InlineData(DlgMode.T5, "710x250 | www.vendor.example | Text")]
        [InlineData(DlgMode.BB, "500x200 | Obtain new license from | www.vendor.example | Text | [Load license file] | [Continue with unlicensed version]")]
        [InlineData(DlgMode.T7, "500x200 | Obtain commercial license at | www.vendor.example | Text | [Load a different license file] | [Continue with Demo license]")]
        [InlineData(DlgMode.T8, "710x300 | Upgrade of a commercial license is available at the reseller | www.vendor.example | Text | [Load commercial license file] | [Agree and continue with Student license] | [Continue with unlicensed version]")]
        [InlineData(DlgMode.T9, "500x200 | Obtain license from | www.vendor.example | Text | [Select license file] | [Continue with unlicensed version]")]
        [InlineData(DlgMode.T10, "500x200 | Obtain new license from | www.vendor.example | Text | [Continue]")]
        public void EachModeHasItsButtonsLabelAndSize(DlgMode mode, string shown)
        {
            using (LicenseWarningF warning = new LicenseWarningF("Text", mode))
            {
                warning.Show();
                Assert.Equal("Dalvinix Warning / Info | " + shown, Describe(warning));
            }
        }
    }
}
