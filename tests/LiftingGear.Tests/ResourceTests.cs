/*
 * Loads the user guide from the application's resource file, located through the Globals assembly,
 * and checks that its bytes begin with the PDF signature.
 */
using System.Resources;
using System.Text;
using LiftingGear_Windows;
using Xunit;

namespace LiftingGear.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void UserGuideThatTheHelpIconOpensIsAPdfResource()
        {
            // The name Properties/Resources.Designer.cs reads, as OpenUserGuidePdf does.
            var resources = new ResourceManager("LiftingGear_Windows.Properties.Resources", typeof(Globals).Assembly);

            var guide = (byte[])resources.GetObject("DORVERIX_Desktop_Basics_Steps");

            // The first four bytes of a PDF file are the ASCII text "%PDF".
            Assert.Equal("%PDF", Encoding.ASCII.GetString(guide, 0, 4));
        }
    }
}
