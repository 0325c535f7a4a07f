/*
 * Deserializes a one-item file lookup reply with DataContractJsonSerializer and checks how its
 * JSON keys map onto FileDownloadJsonResponse, including renamed keys such as fileid and dlink.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using TELDERIA.Server.FilesTeldeRia;
using Xunit;

namespace Tests
{
    public class FileListJsonTest
    {
        [Fact]
        public void FileLookupReplyIsReadFromItsJson()
        {
            const string json = "{\"file_list\":[{\"is_previewable\":true,\"fileid\":7,\"static\":\"http://f/t.jpg\",\"filesize\":1024,\"filename\":\"a.jpg\",\"dlink\":\"http://f/a.jpg\",\"mime\":\"image/jpeg\",\"md5\":\"00ff\"}]}";
            var serializer = new DataContractJsonSerializer(typeof(FileDownloadJsonResponse));
            var reply = (FileDownloadJsonResponse)serializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)));

            var item = Assert.Single(reply.FileList);
            Assert.True(item.IsPreviewable);
            Assert.Equal(7, item.FileID);
            Assert.Equal(1024, item.FileSize);
            Assert.Equal("a.jpg", item.FileName);
            Assert.Equal("http://f/a.jpg", item.DownloadLink);
            // The JSON has a static key, yet Url stays null, so that key is not read into Url.
            Assert.Null(item.Url);
        }
    }
}
