// Stand-in for the old static JWT.JsonWebToken API: an adapter onto the JWT package's own decoder.
using JWT.Algorithms;
using JWT.Serializers;

namespace JWT
{
    public static class JsonWebToken
    {
        /// <summary>Returns the token's payload as JSON; checks the signature (HMAC with key) and the
        /// exp/nbf claims only when verify is true.</summary>
        public static string Decode(string token, string key, bool verify)
        {
            var serializer = new JsonNetSerializer();
            var urlEncoder = new JwtBase64UrlEncoder();
            var validator = new JwtValidator(serializer, new UtcDateTimeProvider());
            var decoder = new JwtDecoder(serializer, validator, urlEncoder, new HMACSHAAlgorithmFactory());
            return decoder.Decode(token, key, verify);
        }
    }
}
