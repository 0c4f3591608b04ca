/*
 * Plain data for popups. One class holds a popup list with a menu config. Another holds timed
 * configs, each pairing start and end TimeSpans with its own popup list, together with enable
 * switches and a total amount. The third describes one popup's condition, package type and button
 * setup.
 */
using System;
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class PopupMessage
    {
        public List<PopupData> list;
        public MenuConfig menuConfig;  
    }

    public class PopupExMessage
    {
        public class Config
        {
            public TimeSpan start;
            public TimeSpan end;
            public List<PopupData> popupList;
        }
        public bool enabled;
        public bool enableQuickPay;
        public int totalAmount;
        public List<Config> configs;
    }

    public class PopupReplyMessage
    {
        public PopupCondition Condition;
        public PackageCategoryFlag PackageType;
        public PopupCloseButtonType CloseBtnState;
        public PopupBuyButtonType BuyBtnState;
        public PopupBuyButtonText BuyBtnText;
        public bool EnableFinger;
    }
}
