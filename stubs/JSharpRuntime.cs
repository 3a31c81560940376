// Stand-in for the J# runtime library (java.io, java.util, com.ms.vjsharp.lang), which no registry serves:
// only the members that the servlet calls, handed on to .NET.

using System;

namespace java.io
{
    public class IOException : System.IO.IOException
    {
        public IOException(String iMessage, System.Exception iCause) : base(iMessage, iCause)
        {
        }

        public virtual String getMessage()
        {
            return Message;
        }
    }

    public class InputStream
    {
        private System.IO.Stream stream;

        public InputStream(System.IO.Stream iStream)
        {
            stream = iStream;
        }

        // Reads up to len bytes into b at off; -1 at the end of the stream.
        public virtual int read(sbyte[] b, int off, int len)
        {
            int count = stream.Read((byte[]) (System.Array) b, off, len);
            return (count == 0 && len > 0) ? -1 : count;
        }
    }

    public class OutputStream
    {
        protected System.IO.Stream stream;

        public OutputStream(System.IO.Stream iStream)
        {
            stream = iStream;
        }

        public virtual void write(sbyte[] b, int off, int len)
        {
            stream.Write((byte[]) (System.Array) b, off, len);
        }

        public virtual void flush()
        {
            stream.Flush();
        }

        /// <summary>
        /// For a ByteArrayOutputStream this disposes its MemoryStream, so a later write throws,
        /// where Java's close has no effect; toByteArray still works after it.
        /// </summary>
        public virtual void close()
        {
            stream.Close();
        }
    }

    public class ByteArrayOutputStream : OutputStream
    {
        public ByteArrayOutputStream() : base(new System.IO.MemoryStream())
        {
        }

        public virtual sbyte[] toByteArray()
        {
            return (sbyte[]) (System.Array) ((System.IO.MemoryStream) stream).ToArray();
        }

        /// <summary>
        /// Always UTF-8, where Java's toString decodes with the platform's default charset.
        /// </summary>
        public override String ToString()
        {
            return System.Text.Encoding.UTF8.GetString(((System.IO.MemoryStream) stream).ToArray());
        }
    }
}

namespace java.util
{
    public class Hashtable : System.Collections.Hashtable
    {
        public virtual Object get(Object key)
        {
            return this[key];
        }
    }

    public class Calendar
    {
        private System.DateTime time = System.DateTime.Now;

        public static Calendar getInstance()
        {
            return new Calendar();
        }

        public virtual System.DateTime getTime()
        {
            return time;
        }
    }
}

namespace com.ms.vjsharp.lang
{
    public class StringImpl
    {
        public static sbyte[] getBytes(String s)
        {
            return getBytes(s, "utf-8");
        }

        public static sbyte[] getBytes(String s, String encoding)
        {
            return (sbyte[]) (System.Array) System.Text.Encoding.GetEncoding(encoding).GetBytes(s);
        }

        public static String createString(sbyte[] bytes)
        {
            return createString(bytes, "utf-8");
        }

        public static String createString(sbyte[] bytes, String encoding)
        {
            return System.Text.Encoding.GetEncoding(encoding).GetString((byte[]) (System.Array) bytes);
        }
    }

    public class ThrowableWrapper
    {
        private System.Exception exception;

        private ThrowableWrapper(System.Exception iException)
        {
            exception = iException;
        }

        public static ThrowableWrapper wrapThrowable(System.Exception ex)
        {
            return new ThrowableWrapper(ex);
        }

        public virtual void printStackTrace()
        {
            Console.Error.WriteLine(exception);
        }
    }
}
