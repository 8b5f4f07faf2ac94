/*
 * Tests the change tracking and cloning of the member-storage DTOs. A storage setter adds a
 * camel-cased property name to ChangedProperty and marks the DTO Modified only when the value
 * really differs. An upgrade setter records every assignment. Clone copies the document's fields,
 * its change list and its detail rows, so that editing the copy leaves the original untouched.
 */
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.ME.DTO;
using Xunit;

namespace Dto.Tests
{
    public class MemberStorageTests
    {
        [Fact]
        public void SettersRecordOnlyRealChanges()
        {
            var doc = new MemberStorageDTO { CardCode = "C1" };
            // The initializer's CardCode assignment was recorded, so the list and Status are reset
            // to give the next assignments a clean start.
            doc.ChangedProperty.Clear();
            doc.Status = DTOStatus.Unchanged;

            // Assigning the value the property already holds records nothing and keeps Status
            // Unchanged.
            doc.CardCode = "C1";
            Assert.Empty(doc.ChangedProperty);
            Assert.Equal(DTOStatus.Unchanged, doc.Status);

            doc.CardCode = "C2";
            // The recorded name is "cardCode", not the property name CardCode.
            Assert.Equal(new object[] { "cardCode" }, doc.ChangedProperty.ToArray());
            Assert.Equal(DTOStatus.Modified, doc.Status);
        }

        [Fact]
        public void UpgradeSettersRecordEveryAssignment()
        {
            var upgrade = new MemberUpgradeDTO();
            // NewCode is assigned null on a fresh DTO, and the name is recorded all the same.
            upgrade.NewCode = null;
            Assert.Contains("newCode", upgrade.ChangedProperty.ToArray());
        }

        [Fact]
        public void CloneCopiesTheDocumentAndItsRowsIndependently()
        {
            var type = new EnumItem { Id = "1", Name = "cash" };
            var doc = new MemberStorageDTO { CardCode = "C1", Memo = "m" };
            doc.StorageDetails.Add(new MemberStorageDetailDTO
            {
                ThisStorageAmount = 100m,
                StorageType = type,
                IdmemberTypeBefore = "T0",
                MemberTypeBefore = new MemberTypeDTO { Name = "silver" }
            });
            doc.StorageMutiSettleDetails.Add(new MemberStorageMutiSettleDetailDTO { StorageAmount = 100m });

            // Clone returns object, so its result is cast back to the DTO type.
            var copy = (MemberStorageDTO)doc.Clone();

            Assert.Equal("C1", copy.CardCode);
            Assert.Equal("m", copy.Memo);
            // The change list is carried over to the copy unchanged.
            Assert.Equal(doc.ChangedProperty.ToArray(), copy.ChangedProperty.ToArray());
            var row = copy.StorageDetails[0];
            Assert.NotSame(doc.StorageDetails[0], row);
            Assert.Equal(100m, row.ThisStorageAmount);
            // StorageType is the same EnumItem instance in both rows, while MemberTypeBefore is a
            // distinct copy (checked just below).
            Assert.Same(type, row.StorageType);
            Assert.Equal("T0", row.IdmemberTypeBefore);
            Assert.Equal("silver", row.MemberTypeBefore.Name);
            Assert.NotSame(doc.StorageDetails[0].MemberTypeBefore, row.MemberTypeBefore);
            Assert.Equal(100m, copy.StorageMutiSettleDetails[0].StorageAmount);

            // Changing the copy's row and emptying its list leave the original's row and amount as
            // they were.
            row.ThisStorageAmount = 5m;
            copy.StorageDetails.Clear();
            Assert.Equal(100m, doc.StorageDetails[0].ThisStorageAmount);
        }
    }
}
