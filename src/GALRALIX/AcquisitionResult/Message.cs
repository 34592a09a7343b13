/*
 * Holds one acquisition result line: a message type, a caption and a text. It is built either as a
 * success for a name, or as an error from a plugin status whose action, advice and result keys are
 * looked up as resources.
 */
using System;
using RennoVia.Controls;

namespace GALRALIX.AcquisitionResult
{
    [Serializable]
    public class Message
    {
        #region members
        private RennoVia.Controls.ParseMessageType messageType;
        private string caption;
        private string text;
        #endregion

        #region accessors
        public RennoVia.Controls.ParseMessageType Type
        {
            get { return messageType; }
            set { messageType = value; }
        }
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        #endregion

        #region ctor & factory
        public Message()
        {
        }
        public Message(string name)
        {
            this.messageType = ParseMessageType.Success;
            this.caption = name;
            this.text = ResourceManager.Instance.GetString("Acquisition.Result.Success");
        }
        
        public Message(string name, PluginManager.Status status)
        {
            string action = ResourceManager.Instance.GetString(status.Action);
            string advice = ResourceManager.Instance.GetString(status.Advice);
            string result = ResourceManager.Instance.GetString(status.Result);

            // A result key with no resource text falls back to the raw status value, and a period
            // is appended unless one is already there; e.g. a raw "Timeout" becomes "Timeout."
            // before the advice is joined.
            if (String.IsNullOrEmpty(result))
            {
                result = status.Result;
            }
            if (!String.IsNullOrEmpty(result) && !result.EndsWith("."))
            {
                result += ".";
            }

            this.messageType = ParseMessageType.Error;
            this.caption = name + ": " + action;
            // Text is the result, a space, then the advice, so an empty result leaves a leading
            // space.
            this.text = result + " " + advice;
        }
        #endregion
    }
}
