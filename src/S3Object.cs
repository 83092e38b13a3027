/*
 * Plain classes that mirror an Amazon S3 bucket listing: Contents holds entries with key, size,
 * ETag, storage class, owner and a last-modified time kept as text, and each class offers a
 * parameterless constructor and public setters.
 */
using System;
using Utf8Json;

[Serializable]
public class S3Object
{
    public S3Object() { }

    public S3Content[] Contents { get; set; }
}

[Serializable]
public class S3Content
{
    public S3Content() { }

    public string LastModified { get; set; }

    public string ETag { get; set; }

    public string StorageClass { get; set; }

    public string Key { get; set; }

    public S3Owner Owner { get; set; }

    /// <summary>
    /// Size is a long, so object sizes beyond the int range still fit.
    /// </summary>
    public long Size { get; set; }
}

[Serializable]
public class S3Owner
{
    public S3Owner() { }

    public string DisplayName { get; set; }

    public string ID { get; set; }
}
