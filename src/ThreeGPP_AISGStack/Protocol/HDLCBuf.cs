/*
 * Builds and parses HDLC frames for the AISG stack. For sending, encode() writes the address
 * octet, a control octet from CtlOctet.serialize, and then an I-frame header and payload or an XID
 * user-parameter block. For receiving, octets are appended with WriteOctet (or the whole array is
 * set through buff), and decode() reads them in order through GetOctet/GetOctets. These readers
 * advance the shared cursor _dec_offset, classify the control octet with CtlOctet.deserialize, and
 * fill iframe or parameters. Rewind() resets the buffer, cursor and decoded objects and marks the
 * buffer garbled, which decode() clears only on success.
 */
using System;
using ThreeGPP_AISGStack.Utility;

namespace ThreeGPP_AISGStack.Protocol
{
   public class HDLCBuf
   {

      /// <summary>
      /// Output array rebuilt from scratch on each encode() call and returned to the caller.
      /// </summary>
      private byte[]        enc_buff;
    
      private CtlOctet      _ctl;
      private Identifier    _parameters;
      private IFrame        i_frame;
      private bool          _garbled;
      /// <summary>
      /// Read position in _buff; every GetOctet and GetOctets call moves it forward, and only
      /// Rewind moves it back to 0.
      /// </summary>
      private int           _dec_offset;
      private bool          _decoded;

      /// <summary>
      /// Octets not yet consumed from the receive buffer; decode compares this against declared
      /// lengths before copying.
      /// </summary>
      public int bytes_left
      {
         get { return _buff.Length - _dec_offset; }
      }

      /// <summary>
      /// Control octet of an HDLC frame, holding its frame type and its sequence, acknowledge and
      /// poll/final values, together with the static packing and unpacking routines.
      /// </summary>
      public class CtlOctet
      {
         /// <summary>
         /// Bit patterns of the control octet; PF_MASK is the poll/final bit (0x10), and the type
         /// masks are compared with that bit cleared.
         /// </summary>
         public static class Mask {
            public const byte PF_MASK = 0x10;
            public const byte U_MASK = 0x03;
            public const byte SNRM_MASK = 0x83;
            public const byte DISC_MASK = 0x43;
            public const byte UA_MASK = 0x63;
            public const byte DM_MASK = 0x0F;
            public const byte UI_MASK = 0x03;
            public const byte XID_MASK = 0xAF;
            public const byte FRMR_MASK = 0x87;

            public const byte S_MASK = 0x01;
            public const byte RR_MASK = 0x01;
            public const byte RNR_MASK = 0x05;
            public const byte REJ_MASK = 0x09;
            public const byte SREJ_MASK = 0x0D;

            public const byte I_MASK = 0x00;
         };
         /// <summary>
         /// NACK_FRAME (0xFF) marks a control octet that deserialize could not classify; the other
         /// values reuse the mask bit patterns.
         /// </summary>
         public enum FrameType_t {
            NACK_FRAME  = 0xFF,
            U_FRAME_SNRM = Mask.SNRM_MASK,
            U_FRAME_DISC = Mask.DISC_MASK,
            U_FRAME_UA   = Mask.UA_MASK,
            U_FRAME_DM   = Mask.DM_MASK,
            U_FRAME_UI   = Mask.UI_MASK,
            U_FRAME_XID  = Mask.XID_MASK,
            U_FRAME_FRMR = Mask.FRMR_MASK,

            S_FRAME_RR   = Mask.RR_MASK,
            S_FRAME_RNR  = Mask.RNR_MASK,
            S_FRAME_REJ  = Mask.REJ_MASK,
            S_FRAME_SREJ = Mask.SREJ_MASK,
            I_FRAME      = Mask.I_MASK
         };

         public FrameType_t   frameType { get; set; }
         public byte          seqNo     { get; set; }
         public byte          pf        { get; set; }
         public byte          ackNo     { get; set; }
         public byte          frameMask { get; set; }
         public byte          octet     { get; set; }

         public static void serialize(CtlOctet ctl, ref byte octet) {
         switch (ctl.frameType) {
         case FrameType_t.U_FRAME_SNRM:
            octet = (byte)(Mask.SNRM_MASK | Mask.PF_MASK);
            break;
         case FrameType_t.U_FRAME_DISC:
            octet = (byte)(Mask.DISC_MASK | Mask.PF_MASK);
            break;
         case FrameType_t.U_FRAME_XID:
            octet = (byte)(Mask.XID_MASK | Mask.PF_MASK);
            break;
         case FrameType_t.S_FRAME_RR:
            octet = (byte)((Mask.RR_MASK | Mask.PF_MASK | ((ctl.ackNo << 5) & 0xE0)));
            break;
         case FrameType_t.I_FRAME:
            octet = (byte)((Mask.I_MASK | Mask.PF_MASK | ((ctl.seqNo << 1) & 0x0E) | ((ctl.ackNo << 5) & 0xE0)));
            break;
         }               
         return;
      }
      public static void deserialize(ref CtlOctet ctl, byte octet) {

         // Resets every field first, so a type that matches no branch below leaves frameType as
         // NACK_FRAME.
         ctl.octet        = octet;
         ctl.frameMask  = 0;
         ctl.frameType  = FrameType_t.NACK_FRAME;
         ctl.seqNo      = 0;
         ctl.ackNo      = 0;
         ctl.pf         = 0;

         if (ctl != null) {
            if ((octet & 0x01) == 0x00) {
               ctl.frameMask     = Mask.I_MASK;
               ctl.frameType     = FrameType_t.I_FRAME;
               ctl.seqNo          = (byte)((octet & 0x0E) >> 1);
               ctl.ackNo          = (byte)((octet & 0xE0) >> 5);
               if ((octet & Mask.PF_MASK) == Mask.PF_MASK) {
                 ctl.pf = 1;
               } 
            } else if ((octet & 0x03) == 0x03) {
               ctl.frameMask = Mask.U_MASK;
               // 0xEF clears the PF bit before comparing, so 0x73 and 0x63 both decode as UA; pf
               // is not recorded for U frames.
               if ((octet & 0xEF) == Mask.SNRM_MASK) {
                  ctl.frameType = FrameType_t.U_FRAME_SNRM;
               } else if ((octet & 0xEF) == Mask.DISC_MASK) {
                  ctl.frameType = FrameType_t.U_FRAME_DISC;
               } else if ((octet & 0xEF) == Mask.UA_MASK) {
                  ctl.frameType = FrameType_t.U_FRAME_UA;
               } else if ((octet & 0xEF) == Mask.DM_MASK) {
                  ctl.frameType = FrameType_t.U_FRAME_DM;
               } else if ((octet & 0xEF) == Mask.UI_MASK) {
                  ctl.frameType = FrameType_t.U_FRAME_UI;
               } else if ((octet & 0xEF) == Mask.XID_MASK) {
                  ctl.frameType = FrameType_t.U_FRAME_XID;
               } else if ((octet & 0xEF) == Mask.FRMR_MASK) {
                  ctl.frameType = FrameType_t.U_FRAME_FRMR;
               }
            } else if ((octet & 0x03) == 0x01) {
               // For S frames, the low nibble selects the type; RR and RNR are both reported as
               // S_FRAME_RR.
               ctl.frameMask = Mask.S_MASK;
               if ((octet & 0x0F) == Mask.RR_MASK || (octet & 0x0F) == Mask.RNR_MASK) {
                  ctl.frameType = FrameType_t.S_FRAME_RR;
               } else if ((octet & 0x0F) == Mask.REJ_MASK) {
                  ctl.frameType = FrameType_t.S_FRAME_REJ;
               } else if ((octet & 0x0F) == Mask.SREJ_MASK) {
                  ctl.frameType = FrameType_t.S_FRAME_SREJ;
               }
               // Dividing by 32 takes bits 5 to 7 as the acknowledge number; for example, 0xB1
               // gives RR with ackNo 5 and pf 1.
               ctl.ackNo = (byte)((octet & 0xE0)  / 32);
               if ((octet & Mask.PF_MASK) == Mask.PF_MASK) {
                  ctl.pf = 1;
               }
            } 
         }
         return;
      }
   }
   /// <summary>
   /// Parameter groups carried in XID frames; each group reference starts null, and encode() writes
   /// the user group only when it has been assigned.
   /// </summary>
   public class Identifier
   {
      public const byte FORMAT_IDENTIFIER             = 0x81;
      public const byte HDLC_GROUP_IDENTIFIER         = 0x80;
      public const byte PROTOCOL_VERSION_IDENTIFIER   = 0xF0;
      /// <summary>
      /// Same value as PROTOCOL_VERSION_IDENTIFIER, so a group byte of 0xF0 alone cannot tell the
      /// two groups apart.
      /// </summary>
      public const byte USER_GROUP_IDENTIFIER         = 0xF0;

      public class PROTOCOL_VER_GROUP
      {
         public const byte PROTOCOL_VER_PI           = 0x05;
         public const byte PROTOCOL_VER_3GPP_10      = 0x0A;
      }

      
      /// <summary>
      /// The constants are parameter ids, and the properties hold their values, which default to 0.
      /// </summary>
      public class HDLC_GROUP {
         public const byte MAX_IFIELD_LEN_SND  = 0x05;
         public const byte MAX_IFIELD_LEN_RCV  = 0x06;
         public const byte MAX_WIN_SIZE_SND    = 0x07;
         public const byte MAX_WIN_SIZE_RCV    = 0x08;
         private byte _max_ifield_len_snd;
         private byte _max_ifield_len_rcv;
         private byte _max_win_size_snd;
         private byte _max_win_size_rcv;

         public byte max_ifield_len_snd{ get { return _max_ifield_len_snd; } set { _max_ifield_len_snd = value; } }
         public byte max_ifield_len_rcv { get { return _max_ifield_len_rcv; } set { _max_ifield_len_rcv = value; } }
         public byte max_win_size_snd { get { return _max_win_size_snd; } set { _max_win_size_snd = value; } }
         public byte max_win_size_rcv { get { return _max_win_size_rcv; } set { _max_win_size_rcv = value; } }

         public HDLC_GROUP() {
            _max_ifield_len_snd = 0;
            _max_ifield_len_rcv = 0;
            _max_win_size_snd   = 0;
            _max_win_size_rcv   = 0;
         }
      }
      /// <summary>
      /// The constants are parameter ids in the user group. Defaults are empty arrays, 0 and false,
      /// and encodeParameterUser treats each of these defaults as "parameter absent".
      /// </summary>
      public class USER_GROUP {
         public const byte UNIQUE_ID                 = 0x01;
         public const byte HDLC_ADDRESS              = 0x02;
         public const byte BIT_MASK                  = 0x03;
         public const byte DEVICE_TYPE               = 0x04;
         public const byte RELEASE_ID                = 0x05;
         public const byte VENDOR_CODE               = 0x06;
         public const byte RESET_DEVICE              = 0x07;
         public const byte AISG_VERSION_ID           = 0x09;
         public const byte DEVICE_TYPE_SUBSTANCE     = 0x15;
         private byte[] _unique_id;
         private byte _hdlc_address;
         private byte[] _bit_mask;
         private byte _device_type;
         private byte _release_id;
         private byte[] _vendor_code;
         private bool _reset_device;
         private byte _aisg_version_id;
         private byte[] _device_type_substance;

         public byte[] unique_id {get { return _unique_id; } set{_unique_id = value;}}
         public byte hdlc_address {get { return _hdlc_address; } set{_hdlc_address = value;}}
         public byte[] bit_mask {get { return _bit_mask; } set{_bit_mask = value;}}
         public byte device_type {get { return _device_type; } set{_device_type = value;}}
         public byte release_id {get { return _release_id; } set{_release_id = value;}}
         public byte[] vendor_code {get { return _vendor_code; } set{_vendor_code = value;}}

         public bool reset_device {get { return _reset_device; } set {_reset_device = value;}}
         public byte aisg_version_id {get { return _aisg_version_id; } set{_aisg_version_id = value;}}
         public byte[] device_type_substance {get { return _device_type_substance; } set{_device_type_substance = value;}}

         public USER_GROUP() {
            _unique_id = new byte[0];
            _hdlc_address = 0;
            _bit_mask = new byte[0];
            _device_type = 0;
            _release_id = 0;
            _vendor_code = new byte[0];
            _reset_device = false;
            _aisg_version_id = 0;
            _device_type_substance = new byte[0];
         }
      }

      private HDLC_GROUP _hdlc;
      private USER_GROUP _user;
      private PROTOCOL_VER_GROUP _protocol;

      public HDLC_GROUP hdlc { get { return _hdlc; } set { _hdlc = value; } }
      public USER_GROUP user { get { return _user; } set{ _user = value;} }
      public PROTOCOL_VER_GROUP protocol { get { return _protocol; } set { _protocol = value; } }

      public Identifier() {
         _hdlc      = null;
         _user      = null;
         _protocol  = null;
      }
   }
   public class IFrame
   {
      public  byte    ep             {get; set;}
      public  int     length         { get; set; }
      public  byte[]  payload;
      /// <summary>
      /// Payload octets still unread, based on length rather than payload.Length.
      /// </summary>
      public  int     bytes_left
      {
         get
         {
            return (length - dec_offset);
         }

      }
      public  int     dec_offset     { get; set; }
      public IFrame() {
         ep = 0;
         length    = 0;
         payload   = new byte[0];
      }

      /// <summary>
      /// Appends one octet and bumps length. When len_index is positive, the byte at that payload
      /// index is also incremented, so an embedded length byte keeps counting appended octets;
      /// index 0 cannot serve as that position.
      /// </summary>
      public void AddOctet(byte octet, int len_index = 0)
      {
         Utils.addOctetToArray(ref payload, octet);
         length++;
         if (len_index > 0) {
            payload[len_index]++;
         }
      }
      /// <summary>
      /// For example, with a length byte at payload[3], adding 4 octets with len_index 3 raises
      /// payload[3] by 4 and length by 4.
      /// </summary>
      public void AddOctets(byte[] buff, int size, int len_index = 0)
      {
         for(var i = 0; i < size; i++)
         {
            AddOctet(buff[i], len_index);
         }         
      }

   }

   public enum AISGVersion
   {
      AISG11 = 0x01,
      AISG20 = 0x02
   }

      const int MAX_HDLCBUF_SIZE = 256;

      public AISGVersion version {get;set;}

      public byte[] buff {
         get { return _buff; }
         set { _buff = value; }
      }

      public byte address {get;set;}

      public CtlOctet ctl{
         get { return _ctl; }
         set { _ctl = value; }
      }

      public Identifier parameters{
         get { return _parameters;}
         set { _parameters = value;}
      }

      public IFrame iframe { get { return i_frame; } }

      public bool garbled {
         get { return _garbled; }
         set { _garbled = value; }
      }

      private byte[] _buff = new byte[0];

      public HDLCBuf()
      {
         Rewind();
      }

      /// <summary>
      /// Writes format id 0x81, group id 0xF0, a placeholder group-length byte, and then each
      /// present parameter as id, length and value. The placeholder counts every octet written
      /// after it, so an hdlc_address of 3 alone gives 81 F0 03 02 01 03. The count is a byte and
      /// wraps past 255. vendor_code and aisg_version_id are never written.
      /// </summary>
      private bool encodeParameterUser(ref byte[] enc_buff)
      {
         bool ret = true;
         int field_len_index;
         Utils.addOctetToArray(ref enc_buff, Identifier.FORMAT_IDENTIFIER);
         Utils.addOctetToArray(ref enc_buff, Identifier.USER_GROUP_IDENTIFIER);
         // Records where the placeholder sits so each parameter below can add its own octets to
         // it.
         field_len_index = enc_buff.Length;
         Utils.addOctetToArray(ref enc_buff, 0);
         if (_parameters.user.unique_id.Length > 0) {
            Utils.addOctetToArray(ref enc_buff, Identifier.USER_GROUP.UNIQUE_ID);
            enc_buff[field_len_index]++;
            Utils.addOctetToArray(ref enc_buff, (byte)_parameters.user.unique_id.Length);
            enc_buff[field_len_index]++;
            Utils.appendToArray(_parameters.user.unique_id, ref enc_buff);
            enc_buff[field_len_index] = (byte)(enc_buff[field_len_index] + _parameters.user.unique_id.Length);
         }
         if (_parameters.user.hdlc_address > 0) {
            Utils.addOctetToArray(ref enc_buff, Identifier.USER_GROUP.HDLC_ADDRESS);
            enc_buff[field_len_index]++;
            Utils.addOctetToArray(ref enc_buff, (byte)0x01);
            enc_buff[field_len_index]++;
            Utils.addOctetToArray(ref enc_buff, _parameters.user.hdlc_address);
            enc_buff[field_len_index] = (byte)(enc_buff[field_len_index] + 1);
         }
         if (_parameters.user.bit_mask.Length > 0) {
            Utils.addOctetToArray(ref enc_buff, Identifier.USER_GROUP.BIT_MASK);
            enc_buff[field_len_index]++;
            Utils.addOctetToArray(ref enc_buff, (byte)_parameters.user.bit_mask.Length);
            enc_buff[field_len_index]++;
            Utils.appendToArray(_parameters.user.bit_mask, ref enc_buff);
            enc_buff[field_len_index] = (byte)(enc_buff[field_len_index] + _parameters.user.bit_mask.Length);
         }
         // Written as id plus a zero length with no value octets, adding 2 to the group length.
         if (_parameters.user.reset_device) {
            Utils.addOctetToArray(ref enc_buff, Identifier.USER_GROUP.RESET_DEVICE);
            enc_buff[field_len_index]++;
            Utils.addOctetToArray(ref enc_buff, (byte)0x00);
            enc_buff[field_len_index] = (byte)(enc_buff[field_len_index] + 1);
         }
         if (_parameters.user.device_type > 0) {
            Utils.addOctetToArray(ref enc_buff, Identifier.USER_GROUP.DEVICE_TYPE);
            enc_buff[field_len_index]++;
            Utils.addOctetToArray(ref enc_buff, (byte)0x01);
            enc_buff[field_len_index]++;
            Utils.addOctetToArray(ref enc_buff, _parameters.user.device_type);
            enc_buff[field_len_index] = (byte)(enc_buff[field_len_index] + 1);
         }
         if (_parameters.user.device_type_substance.Length > 0) {
            Utils.addOctetToArray(ref enc_buff, Identifier.USER_GROUP.DEVICE_TYPE_SUBSTANCE);
            enc_buff[field_len_index]++;
            Utils.addOctetToArray(ref enc_buff, (byte)_parameters.user.device_type_substance.Length);
            enc_buff[field_len_index]++;
            Utils.appendToArray(_parameters.user.device_type_substance, ref enc_buff);
            enc_buff[field_len_index] = (byte)(enc_buff[field_len_index] + _parameters.user.device_type_substance.Length);
         }
         if (_parameters.user.release_id > 0) {
            Utils.addOctetToArray(ref enc_buff, Identifier.USER_GROUP.RELEASE_ID);
            enc_buff[field_len_index]++;
            Utils.addOctetToArray(ref enc_buff, (byte)0x01);
            enc_buff[field_len_index]++;
            Utils.addOctetToArray(ref enc_buff, _parameters.user.release_id);
            enc_buff[field_len_index] = (byte)(enc_buff[field_len_index] + 1);
         }
         return ret;
      }
      public byte EncodeMask {get; set;}

      public byte[] encode()
      {
         byte     ctl_octet;

         enc_buff     = null;

         Utils.addOctetToArray(ref enc_buff, address);

         // Starts at 0 because serialize leaves the octet unchanged for types it does not pack, so
         // those frames get a control octet of 0.
         ctl_octet = 0;
         CtlOctet.serialize(_ctl, ref ctl_octet);
         Utils.addOctetToArray(ref enc_buff, ctl_octet);

         switch (ctl.frameType) {
         case CtlOctet.FrameType_t.I_FRAME:
            {
               // Only AISG 1.1 frames carry the version byte before the endpoint; decode uses the
               // presence of 0x01 there to tell the versions apart.
               if(version == AISGVersion.AISG11)
               {
                  Utils.addOctetToArray(ref enc_buff, (byte)version);
               }
               Utils.addOctetToArray(ref enc_buff, iframe.ep);
               // Low byte first, using iframe.length rather than payload.Length; for example, a
               // length of 0x0123 is written as 23 01.
               Utils.addOctetToArray(ref enc_buff, (byte)(iframe.length & 0x00FF));
               Utils.addOctetToArray(ref enc_buff, (byte)((iframe.length >> 8) & 0x00FF));
               Utils.appendToArray(iframe.payload, ref enc_buff);
            }
            break;
         case CtlOctet.FrameType_t.U_FRAME_XID:
            {
               if (_parameters.user != null) {
                  encodeParameterUser(ref enc_buff);
               }
            }
            break;
         default:
            break;
         }
         return enc_buff;
      }

      /// <summary>
      /// Must run before filling the buffer for a new frame, since decoding starts from _dec_offset
      /// and _buff keeps growing with WriteOctet. garbled stays true until a successful decode.
      /// </summary>
      public void Rewind()
      {
         ctl         = new CtlOctet();
         parameters  = new Identifier();
         i_frame     = new IFrame();
         i_frame.payload = new byte[0];

         _buff = new byte[0];
         _dec_offset = 0;
         _decoded    = false;
         _garbled    = true;

      }

      /// <summary>
      /// Reads the address at octet 0 and the control octet at octet 1. Parsing then branches by
      /// frame class, and garbled is set to the inverse of the result. If the buffer ends before a
      /// fixed header octet is read, GetOctet's indexing throws rather than returning false.
      /// </summary>
      public bool decode ()
      {
         bool ret = true;

         if (_decoded) {
            return ret;
         }


         i_frame = new IFrame();

         address = GetOctet();

         _ctl = new CtlOctet();

         CtlOctet.deserialize(ref _ctl, GetOctet());

         // Unrecognised control octets fail the decode.
         if ((_ctl.frameType == CtlOctet.FrameType_t.NACK_FRAME)) {
            ret = false;
         } else if ((_ctl.frameMask == CtlOctet.Mask.I_MASK))
         {

            // An octet of 0x01 here means AISG 1.1, followed by the endpoint; any other value is
            // taken as the endpoint of an AISG 2.0 frame. For example, 03 74 05 02 00 AA BB
            // decodes as address 3, AISG 2.0, endpoint 5, length 2 and payload AA BB.
            byte menu_id = GetOctet();
            if (menu_id == (byte)AISGVersion.AISG11) {
               version = AISGVersion.AISG11;
               iframe.ep = GetOctet();
            } else {
               version = AISGVersion.AISG20;
               iframe.ep = menu_id;
            }
            
            // version has just been set, so GetOctet uses the matching header size to decide when
            // to start counting iframe.dec_offset.
            i_frame.length = GetUint16();
            if (i_frame.length > this.bytes_left) {
               ret = false;
            } else {
               i_frame.payload = new byte[i_frame.length];
               // Copies the payload without moving _dec_offset, so the payload octets can still be
               // read one by one with GetOctet afterward.
               System.Array.Copy(_buff, _dec_offset, i_frame.payload, 0, i_frame.length );
            }
         } else if ((_ctl.frameMask == CtlOctet.Mask.U_MASK)) {
            // Other U frames are accepted whatever octets follow the control octet.
            if (_ctl.frameType == CtlOctet.FrameType_t.U_FRAME_XID) {
               ret = decodeUserParams();
            }
         } else if (_ctl.frameMask == CtlOctet.Mask.S_MASK && this.bytes_left > 0) {
               // S frames must end after the control octet; any trailing octet fails the decode.
               ret = false;
         }

         _garbled = !(ret);
         return ret;
      }

      public bool decodeHDLCParams()
      {
         bool ret = true;

         return ret;
      }

      /// <summary>
      /// Expects format id 0x81, group id 0xF0 and a group length equal to exactly the octets
      /// remaining; any mismatch returns false. It then replaces parameters with a fresh Identifier
      /// that has only a user group, and reads id/length/value triples until the buffer is used up.
      /// </summary>
      public bool decodeUserParams()
      {
         bool ret = true;
         byte format_id = GetOctet();
         if (Identifier.FORMAT_IDENTIFIER != format_id) {
            ret = false;
            return ret;
         }
         byte group_id = GetOctet();
         if (Identifier.USER_GROUP_IDENTIFIER != group_id) {
            ret = false;
            return ret;
         }
         byte param_len = GetOctet();
         if (this.bytes_left != param_len) {
            ret = false;
            return ret;
         }

         _parameters = new Identifier();
         _parameters.user = new Identifier.USER_GROUP();
         _parameters.user.aisg_version_id = 0x00;

         while (this.bytes_left > 0) {
            byte param_id = GetOctet();
            byte len = GetOctet();
            // A declared length longer than the remaining octets stops parsing with false.
            if (len > this.bytes_left) {
               ret = false;
               return ret;
            }
            switch (param_id) {
            case Identifier.USER_GROUP.UNIQUE_ID:
               _parameters.user.unique_id = new byte[len];
               GetOctets(_parameters.user.unique_id, len);
               break;
            // The one-byte parameters (device type, release id and AISG version id) read a single
            // octet whatever len says; for example, 04 01 11 sets device_type to 0x11.
            case Identifier.USER_GROUP.DEVICE_TYPE:
               _parameters.user.device_type = GetOctet();
               break;
            case Identifier.USER_GROUP.RELEASE_ID:
               _parameters.user.release_id = GetOctet();
               break;
            case Identifier.USER_GROUP.VENDOR_CODE:
               _parameters.user.vendor_code = new byte[len];
               GetOctets(_parameters.user.vendor_code, len);
               break;
            case Identifier.USER_GROUP.AISG_VERSION_ID:
               _parameters.user.aisg_version_id = GetOctet();
               break;
            case Identifier.USER_GROUP.DEVICE_TYPE_SUBSTANCE:
               _parameters.user.device_type_substance = new byte[len];
               GetOctets(_parameters.user.device_type_substance, len);
               break;
            // Ids not handled above, including HDLC address, bit mask and reset, are skipped by
            // reading len octets into a throwaway buffer so that the next id lines up.
            default:
               {
                  byte[] tmp_buff = new byte[len];
                  GetOctets(tmp_buff, len);
               }
               break;
            }
         }
         return ret;
      }

      public byte GetOctet(){

         byte octet = _buff[_dec_offset++];
         if (this._dec_offset > (version == AISGVersion.AISG11 ? 6 : 5) && _ctl.frameType == CtlOctet.FrameType_t.I_FRAME) {
            iframe.dec_offset++;
         }
         return octet;
      }

      /// <summary>
      /// Little-endian: the first octet is the low byte, so 02 00 gives 2.
      /// </summary>
      public int GetUint16()
      {
         return (GetOctet() + (GetOctet() << 8));
      }

      /// <summary>
      /// Copies length octets and advances the cursor only when that many remain; otherwise it does
      /// nothing and leaves dst_buff and the cursor unchanged.
      /// </summary>
      public void GetOctets(System.Array dst_buff, int length)
      {
         if(length <= bytes_left) {
            Array.Copy(_buff, _dec_offset, dst_buff, 0, length);
            _dec_offset += length;
         }
      }

      /// <summary>
      /// Appends a received octet to the end of the decode buffer; reading through the cursor is
      /// unaffected until decode runs.
      /// </summary>
      public void WriteOctet(byte octet)
      {
         Utils.addOctetToArray(ref _buff, octet);
      }

      public int GetBytesWritten ()
      {
         return _buff.Length;
      }

      public byte GetAddress()
      {
         return 0;
      }
      public byte GetIFrame()
      {
         return 0;
      }

   }
}
