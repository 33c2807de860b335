/*
 * Checks the octet-level framing of the AISG bus link: EncodeFrame wraps an HDLCBuf in flags with
 * its FCS and stuffs reserved octets, ExtractFrame pulls one complete frame out of received
 * octets, and DecodeFrame turns that frame back into an HDLCBuf. Bad input is reported through the
 * garbled flag rather than by throwing. Tilt values are also checked to keep their sign through
 * message and field serialization.
 */
using System;
using System.Linq;
using ThreeGPP_AISGStack.Protocol;
using ThreeGPPEngine.Managers;
using Xunit;

public class BusFramingTests
{
    /// <summary>
    /// Parses test octets written as two-digit hex tokens separated by single spaces, each token
    /// becoming one byte.
    /// </summary>
    static byte[] Hex(string s) => s.Split(' ').Select(h => Convert.ToByte(h, 16)).ToArray();

    [Fact]
    public void SnrmGoesOnTheWireWithFcsAndFlags()
    {
        // The adapter builds the SNRM frame without an address, so the address is set before
        // encoding; the expected bytes are the whole wire image, flags included.
        HDLCBuf snrm = ThreeGPPDevice.ThreeGPPAdapter.SerializeMessage(new ProtocolMessage.SNRM());
        snrm.address = 1;

        Assert.Equal(Hex("7E 01 93 8D B0 7E"), ThreeGPPBusManager.EncodeFrame(snrm));
    }

    [Fact]
    public void FlagAndEscapeOctetsAreStuffedAndComeBackIntact()
    {
        var tx = new HDLCBuf { address = 0x7E };
        tx.ctl.frameType = HDLCBuf.CtlOctet.FrameType_t.I_FRAME;
        tx.iframe.ep = 0x90;
        tx.iframe.AddOctets(Hex("41 7E 7D 4E"), 4, 0);

        byte[] wire = ThreeGPPBusManager.EncodeFrame(tx);
        // Both the 0x7E address and the 0x7E in the payload must be stuffed, so no flag octet may
        // appear between the opening and closing flags.
        Assert.DoesNotContain((byte)0x7E, wire.Skip(1).Take(wire.Length - 2));
        // HDLC escaping sends 0x7E as 0x7D followed by the octet XOR 0x20, so the address follows
        // the opening flag as 7D 5E.
        Assert.Equal(Hex("7E 7D 5E"), wire.Take(3));

        HDLCBuf rx = ThreeGPPBusManager.DecodeFrame(ThreeGPPBusManager.ExtractFrame(wire));
        Assert.False(rx.garbled);
        Assert.Equal(0x7E, rx.address);
        Assert.Equal(0x90, rx.iframe.ep);
        Assert.Equal(Hex("41 7E 7D 4E"), rx.iframe.payload);
    }

    [Fact]
    public void XidReplyDecodesOnceTheFcsIsStripped()
    {
        // The reply opens with two flag octets, which the extractor must pass over to reach the
        // frame.
        byte[] wire = Hex("7E 7E 01 BF 81 F0 0F 01 0A 41 53 48 30 30 30 30 30 30 31 04 01 CA 11 65 7E");

        HDLCBuf rx = ThreeGPPBusManager.DecodeFrame(ThreeGPPBusManager.ExtractFrame(wire));

        Assert.False(rx.garbled);
        Assert.Equal(HDLCBuf.CtlOctet.FrameType_t.U_FRAME_XID, rx.ctl.frameType);
        Assert.Equal("ASH0000001", System.Text.Encoding.ASCII.GetString(rx.parameters.user.unique_id));
        Assert.Equal(0xCA, rx.parameters.user.device_type);
    }

    [Theory]
    [InlineData("7E 01 73 83 56 7E")]   // UA with a wrong FCS
    [InlineData("7E 01 10 05 7E")]      // too short to hold an FCS
    [InlineData("7E 01 30 1C 27 7E")]   // I-frame with a good FCS but no procedure code
    public void BadRepliesComeBackGarbled(string reply)
    {
        Assert.True(ThreeGPPBusManager.DecodeFrame(ThreeGPPBusManager.ExtractFrame(Hex(reply))).garbled);
    }

    [Fact]
    public void NoFrameUntilTheClosingFlag()
    {
        Assert.Null(ThreeGPPBusManager.ExtractFrame(Hex("7E 01 73 83")));
    }

    [Fact]
    public void NegativeTiltsKeepTheirSignBothWays()
    {
        var set = new ProtocolMessage.SetTilt(null);
        set.tiltData.TiltValue = -2.5;
        Assert.Equal(Hex("E7 FF"), set.Serialize());

        var get = new ProtocolMessage.GetTilt(null);
        var antenna = new ProtocolMessage.AntennaGetTilt(1, null);
        Assert.True(get.Deserialize(Hex("E7 FF"), 2) && antenna.Deserialize(Hex("E7 FF"), 2));
        Assert.Equal(-2.5, get.tiltData.TiltValue, 6);
        Assert.Equal(-2.5, antenna.tiltData.TiltValue, 6);

        var field = new ThreeGPPData.FieldData.FieldMechTiltType(0);
        Assert.True(field.Deserialize(Hex("E7 FF"), 2));
        Assert.Equal(-2.5, (double)field.FieldVar.Value, 6);
    }

    [Fact]
    public void MechanicalTiltFieldCarriesItsValue()
    {
        // A field serializes to three octets here, where SetTilt writes two.
        Assert.Equal(Hex("26 19 00"), new ThreeGPPData.FieldData.FieldMechTiltType(2.5).Serialize());
    }
}
