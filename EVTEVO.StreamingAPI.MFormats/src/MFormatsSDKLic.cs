/*
 * Sets up licensing for the media SDK through a static proxy object shared by all calls.
 * IntializeProtection creates the proxy and hands it the license text on its first call only, then
 * runs UpdatePersonalProtection on every call. That method reads two values from the proxy,
 * derives further values from them and writes all of them back. Any failure in that exchange is
 * caught and ignored.
 */
using MLPROXYLib;
using System;

public class MFormatsSDKLic
{ //Personal protection
	/// <summary>
	/// Created lazily by the first IntializeProtection call and kept for the life of the process.
	/// </summary>
	private static	CoMLProxyClass m_objMLProxy;
	public static void IntializeProtection()
	{
		// Later calls skip creation and the PutString call and go straight to the update step.
		if (m_objMLProxy == null)
		{
			m_objMLProxy = new CoMLProxyClass();
			m_objMLProxy.PutString( strLicInfo );		 		
		}
		 
		UpdatePersonalProtection();
	}
	private  static void UpdatePersonalProtection()
	{
		try
		{
			int nTotal;
			int nDoneDays;
		
			// Both values come from the proxy; everything computed below depends only on them and
			// on one random number.
			m_objMLProxy.GetData(out nTotal, out nDoneDays);
			 
			// The long literals make each multiplication run in 64 bits, so int inputs cannot
			// overflow before the modulo.
			long nValue1 = (nTotal * 64426253L) % 37695451L;
			long nValue2 = (nDoneDays * 64935859L) % 44005081L;

			// SummBits returns 0 or 1, which below picks the sign applied to the random
			// coefficient.
			uint nSumCheck = SummBits((uint)(nValue1 + nValue2));
			
			// The operands are widened to long before multiplying; if nDoneDays is zero the modulo
			// throws DivideByZeroException, which the catch swallows, and SetData is then not
			// called.
			long nLength = (long)(nTotal - 29) * (long)(nTotal - 23) % nDoneDays;

			Random rnd = new Random();
			// Random.Next(0x7FFF) returns a value from 0 to 32766, with a new Random created on
			// each call.
			int nRndCoeff = rnd.Next(0x7FFF);

			// Example: with nLength 10 and coefficient 100, a parity of 1 gives 110 and a parity
			// of 0 gives -90.
			int nC = (int)nLength + nRndCoeff * ( (nSumCheck > 0) ? 1 : -1);

			 
			m_objMLProxy.SetData(nTotal, nDoneDays, (int)nLength, (int)nC);

		}
		catch (Exception )
		{}
	}
	/// <summary>
	/// Counts the set bits and returns their count modulo 2, e.g. binary 1011 has three set bits
	/// and gives 1.
	/// </summary>
	private static uint SummBits(uint _nValue)
	{
		uint nResult = 0;
		for (; _nValue > 0; _nValue >>= 1)
		{
			nResult += ((_nValue & 1));		
		}
		return nResult % 2;
	 
	}
	/// <summary>
	/// License text with several sections, one per module, given to the proxy in a single PutString
	/// call the first time IntializeProtection runs.
	/// </summary>
	static string strLicInfo = @"[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=MFormats Module
License.UpdateExpirationDate=August 25, 2021
License.Edition=io_prof Professional gpu_h264
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=MFReader Module
License.UpdateExpirationDate=August 25, 2021
License.Edition=io_prof Professional gpu_h264
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=MFRenderer Module
License.UpdateExpirationDate=August 25, 2021
License.Edition=io_prof Professional gpu_h264
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=MFWriter Module
License.UpdateExpirationDate=August 25, 2021
License.Edition=io_prof Professional gpu_h264
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=Delay internal module
License.UpdateExpirationDate=August 25, 2021
License.Edition=io_prof Professional gpu_h264
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=Medialooks DXGI Screen Capture
License.UpdateExpirationDate=August 25, 2021
License.Edition=Standard
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

[MediaLooks]
License.ProductName=MFormats SDK
License.IssuedTo=Example Company
License.CompanyID=<COMPANY_ID>
License.UUID={<LICENSE_UUID>}
License.Key={<LICENSE_KEY>}
License.Name=MWebRTC module
License.UpdateExpirationDate=August 25, 2021
License.Edition=Standard gpu_h264
License.AllowedModule=*.*
License.Signature=<LICENSE_SIGNATURE>

";
}
