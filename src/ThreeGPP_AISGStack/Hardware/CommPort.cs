using System;
using System.IO.Ports;
using ThreeGPPEngine;
using ThreeGPP_AISGStack.Utility;

namespace ThreeGPP_AISGStack.Hardware
{
	#region Definition
	// Definition of CommPort class
	internal class CommPort
	{	
		private OS_Timer _timer = new OS_Timer(OS_Timer.Mode.ONE_SHOT); 

		private SerialPort _serialPort = new SerialPort();

		private Byte[] tx_buff;
		private Byte[] rx_buff;

        public enum BaudRate
        {
            BPS_9600 = 9600,
            BPS_38400 = 38400,
            BPS_115200 = 115200
        }

		public CommPort.BaudRate Baudrate { get { return (CommPort.BaudRate)_serialPort.BaudRate; } set { if (_serialPort.BaudRate != (int)value) { _serialPort.BaudRate = (int)value; Purge(); } } }

        public enum enum_Buffer_t
        {
            tx_buff, rx_buff
        }

		public int Open(string portName, CommPort.BaudRate baudrate)
		{
            if (string.IsNullOrEmpty(portName))
                portName = "COM1";

			_serialPort.PortName = portName;
			_serialPort.BaudRate = (int)baudrate;
			_serialPort.Parity = Parity.None;
			_serialPort.DataBits = 8;
			_serialPort.StopBits = StopBits.One;
            _serialPort.ReadBufferSize = 1000;
            _serialPort.Handshake = Handshake.None;
			_serialPort.Open();
			_serialPort.ReadTimeout = 1000;


			return 0;
		}

		public void Close()
		{
			if (_serialPort.IsOpen)
			{
				_serialPort.Close();
			}
		}

		public void Purge()
		{
			if (_serialPort.IsOpen)
			{
				_serialPort.DiscardOutBuffer();
				_serialPort.DiscardInBuffer();
			}

			tx_buff = new Byte[0];
			rx_buff = new Byte[0];

			_timer.SetExpiry(10);
		}

		public bool IsOpen()
		{
			return _serialPort.IsOpen;
		}

        /// <summary>
        /// Calculate no of milliseconds to transfer the desired no of octets at a given baudrate.
        /// </summary>
        /// <param name="baudrate">baudrate in bps</param>
        /// <param name="byteCnt">no of bytes</param>
		public static Int32 GetTimeFromBaudrate(CommPort.BaudRate baudrate, Int32 byteCnt)
		{
			Double time_msec = 0;

			// 1 byte consists of 10 bits.
			if ((int)baudrate > 0)
			{
				time_msec = (10000 * byteCnt) / (Int32)baudrate;
			}
			time_msec = Math.Max(time_msec, 1);
						
			return Convert.ToInt16(time_msec);
		}

		public void Write(Byte[] buffer, Int32 offset, Int32 count)
		{
			// Record tx data
			tx_buff = new Byte[count];
			Array.Copy(buffer, offset, tx_buff, 0, count);

			// Clear serial output buffer.
			//
			// note: This is necessary for the following scenario.
			// 1) Clear output buffer
			// 2) Write "CMD#123\r"
			// 3) Attempt to read output buffer, but find nothing because write operation is not completed yet (latent).
			_serialPort.DiscardOutBuffer();


			_serialPort.Write(buffer, offset, count);
		}

        private String GetBufferContents(enum_Buffer_t buff_type)
		{
			String new_buff = "";
			Byte[] buff = new Byte[0];
			String prefix = "";
			if (buff_type == enum_Buffer_t.rx_buff)
			{
				buff = new Byte[rx_buff.Length];
				Array.Copy(rx_buff, buff, buff.Length);
				prefix = "RX: ";
			}
			else if (buff_type == enum_Buffer_t.tx_buff)
			{
				buff = new Byte[tx_buff.Length];
				Array.Copy(tx_buff, buff, buff.Length);
				prefix = "TX: ";
			}
			else
			{
				// invalid buffer type.
				return new_buff;
			}


			for (Int32 i = 0; i < buff.Length; i++)
			{
				String hex = Utils.GetHexString(buff[i]);

				if (new_buff.Length > 0)
				{
					// already has contents
					new_buff += " ";
				}
				else
				{
					// No contents yet.
					new_buff += prefix;
				}

				new_buff += hex.ToUpper();
			}
			
			
			
			return new_buff;
		}

		public Boolean CharsReady()
		{
			return _serialPort.IsOpen && _serialPort.BytesToRead > 0;
		}

		public Boolean GetChars(ref Byte[] buff)
		{
			if (this.CharsReady())
			{
                Byte[] rx = new Byte[this._serialPort.BytesToRead];
				
				// Read chars from comm buffer.
				int count = this._serialPort.Read(rx, 0, rx.Length);
				Array.Resize(ref rx, count);

                Utils.appendToArray(rx, ref buff);

				return true;

			}

			// No data is ready.
			return false;
		}
	}
}
#endregion
