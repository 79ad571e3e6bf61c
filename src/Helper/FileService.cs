/*
 * Stores objects as JSON files addressed by folder and file name, using Newtonsoft.Json. Save
 * creates a missing folder and overwrites the file as UTF-8, and Delete acts only when the file
 * exists.
 */
using System.IO;
using System.Text;
using ElraBex.Interfaces;
using Newtonsoft.Json;

namespace ElraBex.Helper;

public class FileService :
    IFileService
{
    public T Read<T>(string folderPath, string fileName)
    {
        var path = Path.Combine(folderPath, fileName);
        if (File.Exists(path))
        {
            var json = File.ReadAllText(path);
            return JsonConvert.DeserializeObject<T>(json);
        }

        // A missing file gives null for reference types and zero-like values otherwise, which a
        // caller cannot tell apart from a stored default.
        return default;
    }

    public void Save<T>(string folderPath, string fileName, T content)
    {
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        var fileContent = JsonConvert.SerializeObject(content);
        File.WriteAllText(Path.Combine(folderPath, fileName), fileContent, Encoding.UTF8);
    }

    public void Delete(string folderPath, string fileName)
    {
        if (File.Exists(Path.Combine(folderPath, fileName)))
        {
            File.Delete(Path.Combine(folderPath, fileName));
        }
    }
}
