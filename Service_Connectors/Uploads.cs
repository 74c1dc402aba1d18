/*
 * Uploads a file's raw bytes to the server's files endpoint under its file name and reads back the
 * stored record. A private HttpContent streams the file in fixed chunks and reports the percentage
 * sent after each one. A failure to send or read gives null.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Service_Connectors
{
    public class Uploads
    {
        /// <summary>
        /// 64 KiB per read and write; a smaller chunk gives finer progress steps at the cost of
        /// more calls.
        /// </summary>
        private const int CHUNK = 64 * 1024;
        private readonly HandlerService service;

        internal Uploads(HandlerService serviceIn)
        {
            service = serviceIn;
        }

        /// <summary>
        /// Uploads the file at path and returns the server's record of it, or null when the upload
        /// fails. progress hears the share sent so far, from 0 to 100.
        /// </summary>
        public async Task<Models.Entities.File> uploadFile(string path, Action<int> progress)
        {
            try
            {
                // Only the file name, escaped, goes in the query; the folder part of path is not
                // sent.
                using (var client = service.createClient())
                using (var content = new ProgressContent(path, progress))
                using (var response = await client.PostAsync("files?filename=" + Uri.EscapeDataString(Path.GetFileName(path)), content))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }
                    return JsonConvert.DeserializeObject<Models.Entities.File>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// A file's bytes, sent in chunks so that progress can be told.
        /// </summary>
        private class ProgressContent : HttpContent
        {
            private readonly string path;
            private readonly Action<int> progress;

            public ProgressContent(string pathIn, Action<int> progressIn)
            {
                path = pathIn;
                progress = progressIn;
                Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                using (var file = File.OpenRead(path))
                {
                    var buffer = new byte[CHUNK];
                    long sent = 0;
                    int read;
                    progress(0);
                    while ((read = await file.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await stream.WriteAsync(buffer, 0, read);
                        sent += read;
                        // Multiplying before dividing keeps precision: 131072 of 200000 bytes
                        // reports 65. Max with 1 keeps an empty file from dividing by zero.
                        progress((int)(sent * 100 / Math.Max(file.Length, 1)));
                    }
                    // Reported after the loop so an empty file, whose loop never runs, still ends
                    // at 100.
                    progress(100);
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                // Giving the length up front lets the request carry Content-Length; the file is
                // read again when sent, so it must not change in between.
                length = new FileInfo(path).Length;
                return true;
            }
        }
    }
}
