/*
 * Static helpers that write, read and delete UTF-8 text files under
 * Application.persistentDataPath, logging exceptions instead of throwing them. ReadFile returns an
 * empty string both for a missing file and for a failed read, so callers cannot tell these two
 * cases apart.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class FileManager
{
    //存储文件
    public static bool WriteFile(string FileName, string Text)
    {
        try
        {
            // File.Create truncates an existing file, so each call replaces the whole content
            // rather than appending to it.
            using (FileStream fs = File.Create(Application.persistentDataPath + "//" + FileName))//打开一个文件，如果没有就创建这么一个文件
            {
                using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    sw.Write(Text);//文件就有了数据了.
                    sw.Flush();//清除缓冲区
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
            // The false result is the only sign of failure the caller gets, since the exception is
            // logged here and not rethrown.
            return false;
        }
        return true;
    }

    //读取文件
    public static string ReadFile(string FileName)
    {
        string FilePath = Application.persistentDataPath + "//" + FileName;
        if (!File.Exists(FilePath))
        {
            return string.Empty;
        }

        string Text = string.Empty;

        try
        {
            using (FileStream fs = File.Open(FilePath, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
                {
                    Text = sr.ReadToEnd();
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
            return string.Empty;
        }

        return Text;
    }

    //删除
    public static void DeleteFile(string FileName)
    {
        string FilePath = Application.persistentDataPath + "/" + FileName;
        if (!File.Exists(FilePath))
        {
            // A missing file is treated as already deleted and is not logged.
            return;
        }

        try
        {
            File.Delete(FilePath);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }
}
