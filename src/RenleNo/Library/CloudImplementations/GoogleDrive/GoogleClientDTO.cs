/*
 * Plain classes that Newtonsoft.Json fills from Google Drive API responses. They cover a page of
 * file metadata, a page of changes, and the nested file, label, parent and property objects. Each
 * response object holds an array of entries, and each change can carry a full file record. The
 * classes hold no logic of their own.
 */
namespace RenleNo.Library.CloudImplementations.GoogleDrive
{
  using System;
  using System.Collections.Generic;
  using Newtonsoft.Json;

  /// <summary>
  /// These properties have no JsonProperty attributes, so Newtonsoft binds them by a
  /// case-insensitive name match. For example, the JSON key nextPageToken fills NextPageToken.
  /// </summary>
  public class GoogleDriveFilesListResponseDTO
  {
    public string Kind { get; set; }
    public string ETag { get; set; }
    public string NextPageToken { get; set; }
    public GoogleDriveFileDTO[] Items { get; set; }

    public GoogleDriveFilesListResponseDTO()
    {
    }
  }

  public class GoogleDriveChangesResponseDTO
  {
    public string Kind { get; set; }
    public string ETag { get; set; }
    public string NextPageToken { get; set; }
    /// <summary>
    /// LargestChangeId is a long, so the JSON value must be a number or a numeric string for the
    /// page to deserialize.
    /// </summary>
    public long LargestChangeId { get; set; }
    public GoogleDriveChangeDTO[] Items { get; set; }

    public GoogleDriveChangesResponseDTO()
    {
    }
  }

  public class GoogleDriveChangeDTO
  {
    public string Kind { get; set; }
    public long Id { get; set; }
    public string FileId { get; set; }
    public bool Deleted { get; set; }
    /// <summary>
    /// Unlike the file dates, ModificationDate is not nullable, so a change sent without it keeps
    /// DateTime.MinValue instead of null.
    /// </summary>
    public DateTime ModificationDate { get; set; }
    public GoogleDriveFileDTO File { get; set; }

    public GoogleDriveChangeDTO()
    {
    }
  }

  public class GoogleDriveFileDTO
  {
    [JsonProperty("kind")]
    public string Kind { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("etag")]
    public string ETag { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("mimeType")]
    public string MimeType { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    /// <summary>
    /// The dates and the size are nullable, so a field missing from the response stays null instead
    /// of becoming a zero date or a size of 0.
    /// </summary>
    [JsonProperty("createdDate")]
    public DateTime? CreatedDate { get; set; }

    [JsonProperty("modifiedDate")]
    public DateTime? ModifiedDate { get; set; }

    [JsonProperty("modifiedByMeDate")]
    public DateTime? ModifiedByMeDate { get; set; }

    [JsonProperty("fileExtension")]
    public string FileExtension { get; set; }

    [JsonProperty("md5Checksum")]
    public string MD5Checksum { get; set; }

    [JsonProperty("fileSize")]
    public long? FileSize { get; set; }

    [JsonProperty("originalFilename")]
    public string OriginalFilename { get; set; }

    [JsonProperty("labels")]
    public GoogleDriveFileLabelDTO Labels { get; set; }

    [JsonProperty("parents")]
    public List<GoogleDriveParentReferenceDTO> Parents { get; set; }

    /// <summary>
    /// ExplicitlyTrashed is nullable, while Labels.Trashed is a plain bool that reads false when
    /// the labels come without it.
    /// </summary>
    [JsonProperty("explicitlyTrashed")]
    public bool? ExplicitlyTrashed { get; set; }

    [JsonProperty("properties")]
    public List<GoogleDrivePropertyDTO> Properties { get; set; }

    #region get-only

    [JsonProperty("downloadUrl")]
    public string DownloadUrl { get; set; }

    #endregion
  }

  public class GoogleDriveFileLabelDTO
  {
    [JsonProperty("starred")]
    public bool Starred { get; set; }

    [JsonProperty("hidden")]
    public bool Hidden { get; set; }

    [JsonProperty("trashed")]
    public bool Trashed { get; set; }
  }

  public class GoogleDriveParentReferenceDTO
  {
    [JsonProperty("kind")]
    public string Kind { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("isRoot")]
    public bool IsRoot { get; set; }
  }

  public class GoogleDrivePropertyDTO
  {
    [JsonProperty("kind")]
    public string Kind { get; set; }

    [JsonProperty("key")]
    public string Key { get; set; }

    [JsonProperty("etag")]
    public string ETag { get; set; }

    [JsonProperty("value")]
    public string Value { get; set; }

    [JsonProperty("visibility")]
    public GoogleDriveVisibility Visibility { get; set; }
  }
}
