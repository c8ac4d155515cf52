/*
 * Response model wrapping one access token, filled by JSON deserialization.
 */
namespace IO.Swagger.Model
{
	public class InlineResponse200
	{
		public AccessToken accessToken;
	}
}
