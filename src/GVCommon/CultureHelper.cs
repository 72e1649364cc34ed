using System.Globalization;
using System.Threading;

namespace GVCommon
{
    public class CultureHelper
    {
        /// <summary>
        /// Script values are written and read in en-US form, whatever the machine's culture.
        /// </summary>
        public void SetCultureToEnUsForCurrentThread()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }
    }
}
