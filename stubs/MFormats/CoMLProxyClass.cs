// Stand-in for the MFormats SDK's licence proxy (MLPROXYLib.CoMLProxyClass). It takes the licence
// text and never reports a licence: GetData gives zero counts and SetData grants nothing.
namespace MLPROXYLib
{
    public class CoMLProxyClass
    {
        private string _licence;

        public void PutString(string bsLicence) => _licence = bsLicence;

        public void GetData(out int pnTotal, out int pnDone)
        {
            pnTotal = 0;
            pnDone = 0;
        }

        public void SetData(int nTotal, int nDone, int nLength, int nCheck)
        {
        }
    }
}
