/*
 * Stores documents per structure under Personal folder\Tank\StructureFiles\Structure_{id}, taking
 * them from a local file copy, a Base64 string or a URL download. The static constructor fixes the
 * base folder and creates it before any method runs. Each save method creates its structure
 * folder, writes the bytes and returns only the file name, and GetLocalPath joins that name back
 * onto the same layout to rebuild the full path. Empty or missing input gives null and writes
 * nothing.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

public static class StructureFileService
{
    private static readonly string BaseFolder;

    static StructureFileService()
    {
        BaseFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            "Tank",
            "StructureFiles"
        );

        Directory.CreateDirectory(BaseFolder);
    }

    // ===============================
    // 1️⃣ Copiar archivo local
    // ===============================
    public static string SaveLocalFile(string sourceFilePath, int structureId)
    {
        if (!File.Exists(sourceFilePath))
            return null;

        string structureFolder = Path.Combine(
            BaseFolder,
            $"Structure_{structureId}"
        );

        Directory.CreateDirectory(structureFolder);

        string fileName = Path.GetFileName(sourceFilePath);
        string finalPath = Path.Combine(structureFolder, fileName);

        // Overwrite is on, so a file with the same name already in the structure folder is
        // replaced.
        File.Copy(sourceFilePath, finalPath, true);

        return fileName;
    }

    // ===============================
    // 2️⃣ Guardar desde Base64 (API)
    // ===============================
    public static string SaveFileFromBase64(string base64, int structureId, string originalFileName = null)
    {
        if (string.IsNullOrEmpty(base64))
            return null;

        string structureFolder = Path.Combine(
            BaseFolder,
            $"Structure_{structureId}"
        );

        Directory.CreateDirectory(structureFolder);

        // Without a given name a new GUID with a .pdf extension is used, so unnamed uploads get
        // distinct names.
        string fileName = !string.IsNullOrEmpty(originalFileName)
            ? originalFileName
            : $"{Guid.NewGuid()}.pdf";

        string finalPath = Path.Combine(structureFolder, fileName);

        // Names such as ..\x.pdf or a rooted path, which Path.Combine would let resolve outside
        // the structure folder, make this return null before anything is written.
        if (!IsInsideFolder(structureFolder, finalPath))
            return null;

        // Text that is not valid Base64 throws FormatException here rather than returning null.
        byte[] bytes = Convert.FromBase64String(base64);
        File.WriteAllBytes(finalPath, bytes);

        return fileName;
    }

    // ===============================
    // 3️⃣ Guardar desde URL
    // ===============================
    public static async Task<string> SaveFileFromUrlAsync(string url, int structureId)
    {
        if (string.IsNullOrEmpty(url))
            return null;

        string structureFolder = Path.Combine(
            BaseFolder,
            $"Structure_{structureId}"
        );

        Directory.CreateDirectory(structureFolder);

        // The name is the last segment of the URL's path, so any query string is dropped.
        string fileName = Path.GetFileName(new Uri(url).LocalPath);
        string finalPath = Path.Combine(structureFolder, fileName);

        HttpClient client = new HttpClient();
        byte[] bytes = await client.GetByteArrayAsync(url);

        File.WriteAllBytes(finalPath, bytes);

        return fileName;
    }

    private static bool IsInsideFolder(string folder, string path)
    {
        // The trailing separator stops a sibling such as Structure_12 passing as inside
        // Structure_1, since ...\Structure_12\a.pdf does not start with ...\Structure_1\; case is
        // ignored.
        string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
            + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    // ===============================
    // 4️⃣ Obtener path completo
    // ===============================
    public static string GetLocalPath(int structureId, string fileName)
    {
        // Only builds the path; nothing checks that the file exists.
        return Path.Combine(
            BaseFolder,
            $"Structure_{structureId}",
            fileName
        );
    }
}
