// Stand-in for UnityEngine's WWWForm: url-encoded fields, or multipart/form-data once binary data is added.
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        class Field
        {
            public string name, fileName, mimeType;
            public byte[] data;
        }

        readonly List<Field> fields = new List<Field>();
        bool multipart;

        public void AddField(string fieldName, string value)
        {
            fields.Add(new Field { name = fieldName, data = Encoding.UTF8.GetBytes(value ?? "") });
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            multipart = true;
            fields.Add(new Field { name = fieldName, data = contents, fileName = fileName ?? "file.dat", mimeType = mimeType ?? "application/octet-stream" });
        }

        internal HttpContent ToContent()
        {
            if (!multipart)
            {
                var pairs = new List<KeyValuePair<string, string>>();
                foreach (Field f in fields) pairs.Add(new KeyValuePair<string, string>(f.name, Encoding.UTF8.GetString(f.data)));
                return new FormUrlEncodedContent(pairs);
            }
            var content = new MultipartFormDataContent();
            foreach (Field f in fields)
            {
                var part = new ByteArrayContent(f.data);
                // Quoted names, as Unity sends them.
                part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + f.name + "\"" };
                if (f.fileName == null)
                {
                    part.Headers.ContentType = new MediaTypeHeaderValue("text/plain") { CharSet = "utf-8" };
                }
                else
                {
                    part.Headers.ContentDisposition.FileName = "\"" + f.fileName + "\"";
                    part.Headers.ContentType = new MediaTypeHeaderValue(f.mimeType);
                }
                content.Add(part);
            }
            return content;
        }
    }
}
