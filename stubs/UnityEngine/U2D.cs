// Stand-in for the engine's sprite atlas (UnityEngine.U2D): art is not rebuilt, so each sprite is a
// blank placeholder named as asked.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public int spriteCount { get { return 0; } }
        public Sprite GetSprite(string name) { return new Sprite { name = name }; }
    }
}
