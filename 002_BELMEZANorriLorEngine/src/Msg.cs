/*
 * Holds one log entry: its time, text and MsgType, with settable properties and a one-line,
 * tab-separated ToString.
 */
using BELMEZA.NorriLor.Base;
using System;
namespace BELMEZA.NorriLor.Engine
{
    public class Msg
    {
        private DateTime datetime;
        private string text;
        private MsgType type;
        /// <summary>
        /// The uid argument is ignored; the result is an empty Unknown message stamped with the
        /// current local time.
        /// </summary>
        public Msg(long uid) : this("", MsgType.Unknown)
        {
        }
        public Msg(string t, MsgType p) : this(DateTime.Now, t, p)
        {
        }
        public Msg(DateTime dt, string t, MsgType p)
        {
            this.datetime = dt;
            this.type = p;
            this.text = t;
        }
        public DateTime Datetime
        {
            get
            {
                return this.datetime;
            }
            set
            {
                this.datetime = value;
            }
        }
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
            }
        }
        public MsgType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }
        public override string ToString()
        {
            // Produces time, a tab, the text and a newline; Type is left out, and the time uses
            // the current culture's format.
            return this.datetime.ToString() + "\t" + this.text + "\n";
        }
    }
}
