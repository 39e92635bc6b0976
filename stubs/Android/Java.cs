// Stand-in for the Java classes the app calls through Mono.Android: Java.Lang, Java.Security,
// Java.IO and Java.Util.Zip.
using System.Security.Cryptography;
using AndroidStandIn;

namespace Java.Lang
{
    /// <summary>Base of the types bound from Java.</summary>
    public class Object
    {
    }

    public sealed class String : Object
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }
    }

    public static class Integer
    {
        public static string ToHexString(int i)
        {
            return ((uint)i).ToString("x");
        }
    }

    public class Exception : System.Exception
    {
        public void PrintStackTrace()
        {
            // Java writes the stack trace to standard error; here ToString() goes to
            // DeviceState.Show instead.
            DeviceState.Show("log", ToString());
        }
    }
}

namespace Java.Security
{
    public sealed class MessageDigest : Java.Lang.Object
    {
        readonly IncrementalHash hash;

        MessageDigest(IncrementalHash hash)
        {
            this.hash = hash;
        }

        public static MessageDigest GetInstance(string algorithm)
        {
            // Only MD5 is accepted and other names throw, though Java also provides SHA-1 and
            // SHA-256.
            if (algorithm.ToUpperInvariant() != "MD5")
            {
                throw new NoSuchAlgorithmException();
            }
            return new MessageDigest(IncrementalHash.CreateHash(HashAlgorithmName.MD5));
        }

        public void Update(byte[] input, int offset, int len)
        {
            hash.AppendData(input, offset, len);
        }

        public byte[] Digest()
        {
            return hash.GetHashAndReset();
        }
    }

    public class NoSuchAlgorithmException : Java.Lang.Exception
    {
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}

namespace Java.Util.Zip
{
    /// <summary>The app's files only import this namespace.</summary>
    public class ZipException : Java.Lang.Exception
    {
    }
}
