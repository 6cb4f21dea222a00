/*
 * Stores two versions under one document key, then checks the latest version found by key and by
 * external id, the file transfers queued, that icons list only downloaded documents, and that a
 * document named in its provider's metadata cannot be deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Models;
using Xunit;

namespace Tests.Data
{
    [Collection("Store")]
    public class DocTests : StoreTest
    {
        [Fact]
        public void Docs_LatestVersionFound_ShownOnceDownloaded_DeletableUnlessInTheProviderChannel()
        {
            var key = Guid.NewGuid();
            // Each download gets a new Id but shares the key and external id; only the version and
            // file name differ.
            DocDefinition Download(int version) =>
                DocDefinition.FromDownload(new DocDefinitionData { Id = Guid.NewGuid(), DocKey = key, ExternalId = "manual", ProviderId = 7, Name = "Manual", VersionNo = version, FileName = "manual" + version + ".pdf" }, 1);
            Download(1).Create();
            var latest = Download(2);
            latest.Create();
            Reopen();

            Assert.Equal(2, DocDefinition.GetLatest(key).VersionNo);
            Assert.Equal(latest.Id, DocDefinition.GetLatest("manual").Id);
            // Creating each version queues its file for transfer, which makes two.
            Assert.Equal(2, Transfer.Get(TransferType.DocFile).Count);
            // No document has its file downloaded yet, so no icons are listed.
            Assert.Empty(DocDefinition.GetAllAsIcons());

            var doc = DocDefinition.Get(latest.Id);
            doc.IsFileDownloaded = true;
            doc.Update();
            Assert.Equal(latest.Id, Assert.Single(DocDefinition.GetAllAsIcons()).ID);

            Assert.True(doc.CanDelete(new List<Guid>()));
            // Provider 7's metadata now names this document key, and that alone turns CanDelete to
            // false.
            Provider.FromDownload(new ProviderData { Id = 7, Name = "Clinic", MetaDataJsv = ServiceStack.Text.JsonSerializer.SerializeToString(new List<KeyValue> { new KeyValue("DocKey", key.ToString()) }) });
            Assert.False(doc.CanDelete(new List<Guid>()));

            Directory.CreateDirectory(Path.GetDirectoryName(doc.DocFilePath));
            File.WriteAllText(doc.DocFilePath, "pdf");
            // Delete removes both the stored record and the file at DocFilePath.
            doc.Delete();
            Assert.Null(DocDefinition.Get(doc.Id));
            Assert.False(File.Exists(doc.DocFilePath));
        }
    }
}
