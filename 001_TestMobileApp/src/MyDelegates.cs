/*
 * Declares shared callback signatures and enumerations. The delegates cover handlers that take a
 * sender object plus a string, bool, double, URL with post data or header list. They also cover
 * string transforms, an image-source factory and a bool-returning URL check. The enums list
 * animation kinds, view states, device kinds, web page kinds and curve end tangents.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;

namespace TestMobileApp
{
    public delegate void VoidEvent(object obj);
    public delegate void VoidEventParam(object obj,string strParam);
    public delegate void VoidEventParam1(object obj, bool isSupportZoom);
    public delegate String StringEventParam(String htmlcode,String password);
    public delegate void VoidEventParam2(object obj,String url,String postDataStr);
    /// <summary>
    /// VoidEventParam3 and VoidEventParam4 have identical signatures but are distinct delegate
    /// types, so one cannot be assigned to the other without wrapping.
    /// </summary>
    public delegate void VoidEventParam3(object obj, String url, List<KeyValueDataItem> headerData);
    public delegate void VoidEventParam4(object obj, String url, List<KeyValueDataItem> headerData);


    public delegate String StringEventStrParam(String id);

    public delegate void VoidEventParam5(object obj, Double dbParam);
    public delegate Xamarin.Forms.ImageSource CustomImageSourceDelegate();

    public delegate void VoidButtonEvent(String imgFile);

    public delegate Boolean BoolEventParam(object obj, String urlParam);


    /// <summary>
    /// 曲线端点斜率。
    /// </summary>
    public enum BezierTangent
    {
        /// <summary>
        /// 点与点直线相连。
        /// </summary>
        None,
        /// <summary>
        /// 曲线斜率以上一点斜率为值，方向相同。
        /// </summary>
        Normal,
        /// <summary>
        /// 曲线斜率以上一点斜率为值，方向相反。
        /// </summary>
        Reversed
    }

    //网址类型种类总数8
    public enum WebType
    {
        TreeWeb,
        QuoteWeb,
        TickWeb,
        KlineWeb,
        F10Web,
        OtherWeb,
        ZENDELORWeb,
        CFINXWeb
    }

    /// <summary>
    /// Underlying values follow declaration order, so AnimationUp is 0 and AnimationNone is 4.
    /// </summary>
    public enum CustomAnimationType
    {
        AnimationUp, AnimationDown, AnimationIn, AnimationBack,AnimationNone
    }

    public enum CustomViewState
    {
        ZENDELOR, CFINX, Market
    }

    public enum CustomDeviceType
    {
        phone, pad
    }

}
