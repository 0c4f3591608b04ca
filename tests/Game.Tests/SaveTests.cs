// The save file's format: SaveHelper writes it encrypted and signed, and refuses it once changed.
using System.Collections.Generic;
using System.IO;
using Gravity.DravoRo;
using Newtonsoft.Json.Converters;
using Xunit;

public class SaveTests : EngineTest
{
    [Fact]
    public void SaveLoadsBackEqualAndAChangedByteIsRefused()
    {
        Directory.CreateDirectory(DataDir);
        string path = Path.Combine(DataDir, "player.dat");
        var encryption = new EncryptionService();
        var data = new Dictionary<string, long> { { "Gold", 1234567890123 }, { "Level", 7 } };

        SaveHelper.Save(data, path, encryption, new StringEnumConverter());
        Assert.DoesNotContain("Gold", File.ReadAllText(path));
        Assert.Equal(data, SaveHelper.Load<Dictionary<string, long>>(path, encryption));

        byte[] bytes = File.ReadAllBytes(path);
        bytes[bytes.Length / 2] ^= 1;
        File.WriteAllBytes(path, bytes);
        Assert.Null(SaveHelper.Load<Dictionary<string, long>>(path, encryption));
    }
}
