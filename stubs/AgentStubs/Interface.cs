// Stand-in for the agent's interface assembly, which cannot be had here: the types that the
// plug-in implements and throws, with only the members that it and its host call.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MTStdDataExchange.Entity;

namespace MTCommonAgent.ReceiveTradeTask.Interface
{
    public enum ErrorCodeEnum
    {
        SystemError,
        SaveDataError
    }

    public class ReceiveTradeException : Exception
    {
        public ReceiveTradeException(string message, ErrorCodeEnum errorCode, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        public ErrorCodeEnum ErrorCode { get; private set; }
    }
}

namespace MTCommonAgent.ReceiveTradeTask.Interface.DBComponent
{
    /// <summary>What the agent calls on a database component that it imports through MEF.</summary>
    public interface IDBComponent
    {
        bool Used { get; }
        void Init(string file);
        bool SaveData(MTStdScaleInfo scale, MT_CMD_A046 data, out ReceiveTradeException exception);
        bool OutputData(MTStdScaleInfo scale, out MT_CMD_Data<MT_CMD_A046> trades, out ReceiveTradeException exception);
        bool OutputData(List<MTStdScaleInfo> scales, out Dictionary<string, MT_CMD_Data<MT_CMD_A046>> trades, out ReceiveTradeException exception);
        bool DeleteData(MTStdScaleInfo scale, MT_CMD_Data<MT_CMD_A046> trades, out ReceiveTradeException exception);
        bool DeleteData(List<MT_CMD_Data<MT_CMD_A046>> trades, out ReceiveTradeException exception);
    }

    public abstract class AbstractDBComponent : IDBComponent
    {
        public bool Used { get; protected set; }

        /// <summary>The settings file that Init was given.</summary>
        protected string ConfigFile { get; private set; }

        /// <summary>Names the component in its error messages.</summary>
        protected virtual string DBType { get { return GetType().Name; } }

        public virtual void Init(string file)
        {
            ConfigFile = file;
        }

        public abstract bool SaveData(MTStdScaleInfo scale, MT_CMD_A046 data, out ReceiveTradeException exception);
        public abstract bool OutputData(MTStdScaleInfo scale, out MT_CMD_Data<MT_CMD_A046> trades, out ReceiveTradeException exception);
        public abstract bool OutputData(List<MTStdScaleInfo> scales, out Dictionary<string, MT_CMD_Data<MT_CMD_A046>> trades, out ReceiveTradeException exception);
        public abstract bool DeleteData(MTStdScaleInfo scale, MT_CMD_Data<MT_CMD_A046> trades, out ReceiveTradeException exception);
        public abstract bool DeleteData(List<MT_CMD_Data<MT_CMD_A046>> trades, out ReceiveTradeException exception);
    }
}

namespace MTCommonAgent.ReceiveTradeTask.Interface.SettingComponent
{
    /// <summary>A settings page that the agent lists under PreviousMenu as MenuName.</summary>
    public class ReceiveTradeSettings : UserControl
    {
        public string MenuName { get; set; }
        public string PreviousMenu { get; set; }
        public string ConfigFile { get; set; }

        public virtual void LoadSettings()
        {
        }

        public virtual void SaveSettings()
        {
        }
    }
}
