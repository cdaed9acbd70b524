using System;
using System.Text;
using Net;

// Messages between the client and the front-end server (the connection's first hop), the login
// request that it passes on, and the client's crash report. Each ToBin writes the base packet and
// then the fields in declaration order; FromBin reads them back in the same order.
namespace zenvodor.protocol.c2fep
{
    // Sent on connect; the server answers MSG_SC_CONNECTED with the connection's key.
    public class ReqEncryptInfo : PackBaseCTS
    {
        public const ushort ID = 6000;
        public byte[] signiture = new byte[4];
        public uint version;
        public uint flag;

        public ReqEncryptInfo() : base(ID) { }

        public new byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
            bin.Put(base.ToBin());
            bin.Put(signiture);
            bin.Put(version);
            bin.Put(flag);
            return bin.GetData();
        }

        public void FromBin(ByteArray bin)
        {
            base.FromBin(bin);
            signiture = bin.GetByteArray_(4);
            bin.Get_(out version);
            bin.Get_(out flag);
        }
    }

    // The login request; Data is the account (or the password answer when MSG_LSC_LOGIN asks for it).
    public class ReqLogin : PackBaseCTS
    {
        public const ushort ID = 6002;
        public const int kOSVersionSize = 32;
        public const int kDeviceMacSize = 32;
        public const int kDeviceUuidSize = 64;
        public const int kDeviceModelSize = 64;

        public enum EDevice : byte
        {
            ED_others = 0,
        }

        public uint version;
        public uint server_realm_id;
        public UInt16 login_target_type;
        public byte device_type;
        public string OSVersion = "";
        public string DeviceMac = "";
        public string DeviceUuid = "";
        public string DeviceModel = "";
        public string Data = "";

        public ReqLogin() : base(ID) { }

        public new byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
            bin.Put(base.ToBin());
            bin.Put(version);
            bin.Put(server_realm_id);
            bin.Put(login_target_type);
            bin.Put(device_type);
            bin.Put(OSVersion, kOSVersionSize);
            bin.Put(DeviceMac, kDeviceMacSize);
            bin.Put(DeviceUuid, kDeviceUuidSize);
            bin.Put(DeviceModel, kDeviceModelSize);
            // Data may hold zero characters, so it goes with its length rather than as a field.
            byte[] data = Encoding.UTF8.GetBytes(Data != null ? Data : "");
            bin.Put((UInt16)data.Length);
            bin.Put(data);
            return bin.GetData();
        }

        public void FromBin(ByteArray bin)
        {
            base.FromBin(bin);
            bin.Get_(out version);
            bin.Get_(out server_realm_id);
            bin.Get_(out login_target_type);
            bin.Get_(out device_type);
            OSVersion = bin.GetStringData(kOSVersionSize);
            DeviceMac = bin.GetStringData(kDeviceMacSize);
            DeviceUuid = bin.GetStringData(kDeviceUuidSize);
            DeviceModel = bin.GetStringData(kDeviceModelSize);
            UInt16 size;
            bin.Get_(out size);
            Data = Encoding.UTF8.GetString(bin.GetByteArray_(size));
        }
    }

    // The answer to fep2c.ReqSpeedHackCheck, with its serial and parameters echoed.
    public class RepSpeedHackCheck : PackBaseCTS
    {
        public const ushort ID = 6004;
        public uint check_sn;
        public uint param0;
        public uint param1;
        public uint param2;
        public uint param3;

        public RepSpeedHackCheck() : base(ID) { }

        public new byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
            bin.Put(base.ToBin());
            bin.Put(check_sn);
            bin.Put(param0);
            bin.Put(param1);
            bin.Put(param2);
            bin.Put(param3);
            return bin.GetData();
        }

        public void FromBin(ByteArray bin)
        {
            base.FromBin(bin);
            bin.Get_(out check_sn);
            bin.Get_(out param0);
            bin.Get_(out param1);
            bin.Get_(out param2);
            bin.Get_(out param3);
        }
    }

    // An error or exception logged by the client (Game), as UTF-8 text of len bytes.
    public class NotifyCoreDumpMsg : PackBaseCTS
    {
        public const ushort ID = 6005;
        public const int kMaxContent = 4096;
        public UInt16 len;
        public byte[] content = new byte[kMaxContent];

        public NotifyCoreDumpMsg() : base(ID) { }

        public new byte[] ToBin()
        {
            ByteArray bin = new ByteArray();
            bin.Put(base.ToBin());
            bin.Put(len);
            byte[] text = new byte[len];
            Array.Copy(content, text, len);
            bin.Put(text);
            return bin.GetData();
        }

        public void FromBin(ByteArray bin)
        {
            base.FromBin(bin);
            bin.Get_(out len);
            content = new byte[Math.Max((int)len, kMaxContent)];
            Array.Copy(bin.GetByteArray_(len), content, len);
        }
    }
}
