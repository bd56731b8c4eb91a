using Amazon;
using Amazon.CognitoIdentity;

namespace BrivoVex.Authentication {
	/// <summary>
	/// Cognito credentials of a developer-authenticated identity: the game's accounts server signs the player in and
	/// hands out the login token that the Authenticator passes on to SaveManager.
	/// </summary>
	public class DeveloperAuthenticatedCredentials : CognitoAWSCredentials {
		public DeveloperAuthenticatedCredentials(string identityPoolId, RegionEndpoint region) : base(identityPoolId, region) { }
	}
}
