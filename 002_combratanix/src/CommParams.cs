/*
 * Holds one serial port's settings, starting as COM1 at 9600 baud with 8 data bits, one stop bit
 * and no parity. The Name and DataBits setters silently ignore values outside their accepted range
 * and keep the previous value. Params serializes arrays of this class with XmlSerializer, which
 * builds it through the public parameterless constructor and public properties.
 */
using System;
using System.IO.Ports;
using System.ComponentModel;

namespace com.bratanix {
    public class CommParams
    {
        private string m_Name;
        private int m_BaudRate;
        private int m_DataBits;
        private StopBits m_StopBits;
        private Parity m_Parity;

        public CommParams()
        {
            m_Name="COM1";
            m_BaudRate=9600;
            m_DataBits=8;
            m_StopBits=StopBits.One;
            m_Parity=Parity.None;
        }

        [DefaultValue("COM1")]
        public string Name
        {
            get { return m_Name; }
            set {
                // The name is upper-cased and accepted only as COM plus a number from 1 to 255.
                // For example, "com3" is stored as "COM3", while "COM0", "COM256" or "LPT1" leave
                // the old name in place.
                int i=0;
                value=value.ToUpper();
                if(value.StartsWith("COM")&&Int32.TryParse(value.Substring(3),out i)&&i>=1&&i<=255)
                    m_Name=value;
            }
        }

        [DefaultValue(9600)]
        public int BaudRate
        {
            get { return m_BaudRate; }
            set { m_BaudRate=value; }
        }

        [DefaultValue(8)]
        public int DataBits
        {
            get { return m_DataBits; }
            // Values outside 5 to 8 are dropped. For example, setting 9 keeps the current value.
            set { if(value>=5&&value<=8)
                    m_DataBits=value;
            }
        }

        [DefaultValue(StopBits.One)]
        public StopBits StopBits
        {
            get { return m_StopBits; }
            set { m_StopBits=value; }
        }

        [DefaultValue(Parity.None)]
        public Parity Parity
        {
            get { return m_Parity; }
            set { m_Parity=value; }
        }
    }
}
