/*
 * Contract to read, save and delete typed content addressed by folder path and file name.
 */
namespace ElraBex.Interfaces;

public interface IFileService
{
    T Read<T>(string folderPath, string fileName);

    void Save<T>(string folderPath, string fileName, T content);

    void Delete(string folderPath, string fileName);
}
