/*
 * Each read opens the embedded stream anew and builds a new Bitmap; a missing resource name makes
 * that constructor throw.
 */
using System.Drawing;

namespace J2_Populate_from_Sales_PI.My.Resources
{
    internal static class Resources
    {
        // A blank placeholder for the plug-in's logo, embedded in the assembly.
        internal static Image Populate_Transaction_Lines_PI =>
            new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Populate_Transaction_Lines_PI.png"));
    }
}
