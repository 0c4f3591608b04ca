/*
 * Five choices for keeping, ignoring, copying or regenerating lightmapping and UV2 data.
 */
namespace DigitalOpus.MB.Core
{
    public enum MB2_LightmapOptions
    {
        /// <summary>
        /// Zero, so the default.
        /// </summary>
        preserve_current_lightmapping,	//保留当前光照贴图
        ignore_UV2,						//忽略uv2
        copy_UV2_unchanged,				//拷贝uv2不变
        generate_new_UV2_layout,		//生成新的uv2布局
        copy_UV2_unchanged_to_separate_rects //拷贝uv2不变到分别的矩形
    }
}
