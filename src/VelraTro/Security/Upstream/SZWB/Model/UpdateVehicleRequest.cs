/*
 * Defines the JSON shape of one vehicle passage record and its images, with wire names set by
 * JsonProperty; ParkService fills one instance per push and sends it inside a one-element list as
 * the signed request body.
 */
using System.Collections.Generic;
using VelraTro.Model;
using Newtonsoft.Json;

namespace VelraTro.Security.Upstream.SZWB.Model
{
    /// <summary>
    /// ParkService derives Direction as InOrOut % 2 and Color through GetColor, and leaves Images
    /// null when no image upload succeeds.
    /// </summary>
    public class UpdateVehicleRequest : IRequest, IEntity
    {
        /// <summary>
        /// ParkService sets this to 5.
        /// </summary>
        [JsonProperty("type")]
        public int Type { get; set; }

        /// <summary>
        /// 车牌
        /// </summary>
        [JsonProperty("plate_number")]
        public string PlateNumber { get; set; }

        /// <summary>
        /// 出入场方向（1为入场，0为出场）
        /// </summary>
        [JsonProperty("direction")]
        public int Direction { get; set; }

        /// <summary>
        /// 车牌颜色（1:白色，2：黄色；3：蓝色；4：绿色；9：其他）
        /// </summary>
        [JsonProperty("color")]
        public int Color { get; set; }

        /// <summary>
        /// 系统提供的设备标识（设备通道建议为 111，222，两通道常开）
        /// </summary>
        [JsonProperty("gate_no")]
        public string GatewayNo { get; set; }

        /// <summary>
        /// 片区编号
        /// </summary>
        [JsonProperty("region_no")]
        public string RegionNo { get; set; }

        /// <summary>
        /// 区域类型（1：城市级；2片区（小区）级）
        /// </summary>
        [JsonProperty("region_type")]
        public int RegionType { get; set; }

        /// <summary>
        /// 区域名称
        /// </summary>
        [JsonProperty("region_name")]
        public string RegionName { get; set; }

        /// <summary>
        /// 抬杆类型：（1：刷卡、2：VIP，3：临时车）
        /// </summary>
        [JsonProperty("lift_type")]
        public int LiftType { get; set; }

        /// <summary>
        /// 抬杆时间 格式：yyyy-MM-dd HH:mm:ss
        /// </summary>
        [JsonProperty("lift_time")]
        public string LiftTime { get; set; }

        /// <summary>
        /// 车辆图片
        /// </summary>
        [JsonProperty("images")]
        public IList<VehicleImage> Images { get; set; }
    }

    /// <summary>
    /// When both uploads succeed, the head shot is listed first as type 1, then the body shot as
    /// type 2.
    /// </summary>
    public class VehicleImage
    {
        /// <summary>
        /// 图片类型（1:抓拍图片、2：白底留底图片）
        /// </summary>
        [JsonProperty("img_type")]
        public int Type { get; set; }

        /// <summary>
        /// Holds the string that the image upload endpoint returned in resultData, not the image
        /// bytes.
        /// </summary>
        [JsonProperty("img_data")]
        public string Data { get; set; }
    }
}
