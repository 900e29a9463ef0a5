namespace Mobile.Business.Database
{
	/// <summary>
	/// Stores public keys against a user and finds user info by key hash.
	/// </summary>
	public interface IMobileKeyDb
	{
		MobileKeyUserInfo GetInfoForHash( string publicKeyXmlHash );

		void SavePublicKeyForUser( string publicKeyXmlHash, string publicKeyXml, string distinguishedUserName );
	}
}
