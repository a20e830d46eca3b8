/*
 * Hashes a string's ASCII bytes with MD5 and returns 32 uppercase hex characters; the framework
 * type is written out in full because this class's name hides it.
 */
using System.Text;
using System.Security.Cryptography;

namespace com.evnetec.infra.util
{
    public static class MD5
    {
        public static string CalculateMD5Hash( string input )
        {
            using System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes( input );
            byte[] hash = md5.ComputeHash( inputBytes );

            StringBuilder sb = new StringBuilder();
            foreach( byte b in hash )
                sb.Append( b.ToString( "X2" ) );

            return sb.ToString();
        }
    }
}
