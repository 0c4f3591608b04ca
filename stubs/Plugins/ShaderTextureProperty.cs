// Stand-in for the mesh-baker asset's shader texture property, which is not here: the baker's
// TextureBlender interface in src/DigitalOpus names it as a parameter type only.
namespace DigitalOpus.MB.Core
{
    public class ShaderTextureProperty
    {
    }
}
