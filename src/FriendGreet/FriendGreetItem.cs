/*
 * Plain data shapes that Json.ToObject fills from the native greet JSON: a config that wraps the
 * greet list, and one item per greet holding its id, animation bundle path and wav audio path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FriendGreet
{
    public class FriendGreetConfig
    {
        /// <summary>
        /// Left null when the JSON has no such list; InitData then logs and stops.
        /// </summary>
        public List<FriendGreetItem> friendGreetItemLst;
    }

    /// <summary>
    /// Fields default to empty strings, and a greet with an empty animPath is logged and not
    /// played.
    /// </summary>
    public class FriendGreetItem
    {
        /// <summary>
        /// greet唯一id
        /// </summary>
        public string id = string.Empty;
        /// <summary>
        /// abl 动作路径
        /// </summary>
        public string animPath = string.Empty;
        /// <summary>
        /// 音频路径
        /// </summary>
        public string audioPath = string.Empty;
    }
}
