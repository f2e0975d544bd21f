/*
 * Builds a text file name from a prefix, the app version, the optional sync id and the current
 * timestamp, then passes the data string and that name to the connection's S3 text upload.
 */
using System;
using UnityEngine;


public class S3Uploader
{

    public static void UploadUserLocalFileToS3(string prefix, string dataStr)
    {
        string fileName = GetDebugFileNameToUploadToS3(prefix);
        ConnectionWrapper.Conn.UploadTextFileToS3(dataStr, fileName, "userLocalData_st");
    }


    public static string GetDebugFileNameToUploadToS3(string filePrefix)
    {
        var fileNameBuilder = new System.Text.StringBuilder();
        fileNameBuilder.Append(filePrefix);
        // Dots become dashes, so version 1.2.3 adds "_1-2-3"; with a sync id the name reads
        // prefix_1-2-3_id_timestamp.txt.
        fileNameBuilder.Append( "_" + Application.version.Replace(".","-"));
        fileNameBuilder.Append("_");
        if (!string.IsNullOrEmpty(UserWrapper.SyncId)) {
            fileNameBuilder.Append(UserWrapper.SyncId);
            fileNameBuilder.Append("_");
        }
        fileNameBuilder.Append(PSUtil.GetCurrentTimestamp());
        fileNameBuilder.Append(".txt");
        return fileNameBuilder.ToString();
    }
}
