/*
 * Carries a device's certificate data as two optional lists, plus the application package and user
 * it was gathered for, and flattens all of it into one string for hashing.
 * GetSampleValueToComputeHash appends the sample type, then the Data and ID of each
 * CertificateEntry, then every property of each CertificateInformation item, then
 * ApplicationPackageId and UserId, with no separators, and returns the builder's whole contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
   /// <summary>
   /// Provides list of Certificates to top tier.
   /// </summary>
   [Serializable]
   public class CertificateListSample : InterrogatorTypedSample
   {
      public override SampleTypes SampleType => SampleTypes.CertificateListSamples;
      public List<CertificateEntry> CertificateEntries { get; set; }
      public List<CertificateInformation> CertificateInformationList { get; set; }

      /// <summary>
      /// Application package id for which certificates to be fetched
      /// </summary>
      public string ApplicationPackageId { get; set; }

      /// <summary>
      /// User id packages to be fetched based on the user
      /// </summary>
      public string UserId { get; set; }

      /// <summary>
      /// Text already in the caller's builder stays in front of the appended values and is part of
      /// the returned string.
      /// </summary>
      public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
      {
         stringBuilder.Append(SampleType);

         // A null list is skipped, so it gives the same string as an empty list.
         if (CertificateEntries != null)
         {
            foreach (var item in CertificateEntries)
            {
               stringBuilder.Append(item.Data);
               stringBuilder.Append(item.ID);
            }
         }

         if (CertificateInformationList != null)
         {
            foreach (var item in CertificateInformationList)
            {
               // The order here is what counts, not the declaration order: AuthorityUuid comes
               // after ValidUntil. Null Guid? values add nothing.
               stringBuilder.Append(item.CertificateUuid);
               stringBuilder.Append(item.CommonName);
               stringBuilder.Append(item.SubjectName);
               stringBuilder.Append(item.Thumbprint);
               stringBuilder.Append(item.IsIdentity);
               stringBuilder.Append(item.ProfileUuid);
               stringBuilder.Append(item.UpdatedAt);
               stringBuilder.Append(item.CreatedAt);
               stringBuilder.Append(item.IssuerName);
               stringBuilder.Append(item.ValidFrom);
               stringBuilder.Append(item.ValidUntil);
               stringBuilder.Append(item.AuthorityUuid);
               stringBuilder.Append(item.Status);
               stringBuilder.Append(item.ManagementType);
               stringBuilder.Append(item.AssetUuid);
               stringBuilder.Append(item.DeviceReportedCertificateIdentifier);
            }
         }

         // Append the Application Package Id value
         stringBuilder.Append(ApplicationPackageId);

         // Append the User Id value
         stringBuilder.Append(UserId);

         return stringBuilder.ToString();
      }
   }
}
