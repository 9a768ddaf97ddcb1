namespace tk2dRuntime
{
    public interface ISpriteCollectionForceBuild
    {
        /// <summary>
        /// 確定該物件是否會使用到某特定 SpriteCollectionData
        /// </summary>
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
        /// <summary>
        /// 強制重新佈署 SpriteDefinition 與 SpriteMaps 
        /// </summary>
        void ForceBuild();
    }
}
