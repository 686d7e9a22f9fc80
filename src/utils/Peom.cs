/*
 * Fetches one short text line from a web service with a blocking GET, parses the JSON reply and
 * returns its "hitokoto" field, or an empty string when anything fails.
 */
using System;
using Newtonsoft.Json;
using System.Net;
using System.IO;

namespace DirCleaner.utils
{
    public class Peom
    {
        public String PeomGet()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create("https://v1.hitokoto.cn/?c=i");
                request.Method = "GET";
                var response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode.Equals(HttpStatusCode.OK))
                {
                    var stream = response.GetResponseStream();
                    var readStream = new StreamReader(stream, System.Text.Encoding.GetEncoding("utf-8"));
                    String json = readStream.ReadToEnd();
                    readStream.Close();
                    stream.Close();
                    dynamic poem = JsonConvert.DeserializeObject(json);
                    return poem["hitokoto"];
                }
            }
            catch (Exception e)
            {

            }
            // Reached on a non-OK status or after any caught exception, so callers get an empty
            // string, never null.
            return "";
        }
    }
}
