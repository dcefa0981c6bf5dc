/*
 * Parses an organization's outbound id into the project code, engineering code, region number and
 * region type that the upstream requests need.
 */
using System;
using System.Text.RegularExpressions;

namespace VelraTro.Security.Upstream.SZWB.Model
{
    /// <summary>
    /// 建筑工务署停车场区域配置
    /// </summary>
    public class RegionConfig
    {
        /// <summary>
        /// Expects "type,regionNo:engineeringCode@projectCode" with optional spaces around the
        /// separators. For example, "2, A-01 : E1 @ P9" gives RegionType 2, RegionNo "A-01",
        /// EngineeringCode "E1" and ProjectCode "P9". The pattern is unanchored, so it may match
        /// inside a longer string.
        /// </summary>
        private static readonly Regex _regex = new Regex(@"(?<RegionType>\d+)\s*,\s*(?<RegionNo>[\w\-]+)\s*:\s*(?<EngineeringCode>[\w\-]+)\s*@\s*(?<ProjectCode>[\w\-]+)", RegexOptions.Compiled);

        public RegionConfig() : this(string.Empty) { }

        public RegionConfig(string orgOutId)
        {
            // Blank or non-matching input leaves the strings null and RegionType 0.
            if (!string.IsNullOrWhiteSpace(orgOutId))
            {
                Match match = _regex.Match(orgOutId);
                if (match.Success)
                {
                    ProjectCode = match.Groups["ProjectCode"].Value.Trim();
                    EngineeringCode = match.Groups["EngineeringCode"].Value.Trim();
                    RegionNo = match.Groups["RegionNo"].Value.Trim();
                    RegionType = match.Groups["RegionType"].Value.Trim().ToInt();
                }
            }
        }

        public virtual string ProjectCode { get; set; }
        public virtual string EngineeringCode { get; set; }

        /// <summary>
        /// 区域编号
        /// </summary>
        public string RegionNo { get; set; }

        /// <summary>
        /// 区域类型（1：城市级；2片区（小区）级）
        /// </summary>
        public int RegionType { get; set; }
    }
}
