/*
 * Holds the plain classes that carry certificate and workstation data in XML form.
 * CertificatePackage groups certificates with the program and arm details they came from and
 * starts with an empty certificate list. ArmInfo is serialized as an arm element whose fields are
 * all attributes, and SetArmInfo fills it from the database and from the local machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JalvaTor.Brivaria_certificate.models;
using JalvaTor.Brivaria_certificate.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.enumeration;
using Microsoft.Win32;
using System.Management;
using System.IO;
using System.Reflection;
namespace JalvaTor.Brivaria_certificate.util.xml {
    public class PojoClasses : Framework.util.xml.PojoClasses {
        public PojoClasses() {
        }

        public class CertificatePackage {
            public string program;
            public string programVersion;
            public string programFullVersion;
            public int belmevelNr;
            public int armNr;
            public DateTime? dateOfCreate;
            public int lastKnownChange;
            public IList<Certificate> certificates = new List<Certificate>();
        }

        [XmlRoot("arm")]
        public class ArmInfo
        {
            [XmlAttribute]
            public int lastKnownChange;
            [XmlAttribute]
            public long stat7;
            [XmlAttribute]
            public long stat8;
            [XmlAttribute]
            public long stat9;
            [XmlAttribute]
            public long stat10;
            [XmlAttribute]
            public long stat11;
            [XmlAttribute]
            public string cpu;
            [XmlAttribute]
            public string memory;
            [XmlAttribute]
            public string driveCapacity;
            [XmlAttribute]
            public string freeSpace;
            [XmlAttribute]
            public string osVersion;
            [XmlAttribute]
            public string netVersion;
            [XmlAttribute]
            public string programPath;
            [XmlAttribute]
            public string defaultBrowser;


            /// <summary>
            /// XmlSerializer needs this parameterless constructor to rebuild the object when
            /// reading.
            /// </summary>
            public ArmInfo() { }
            public ArmInfo(Arm arm)
                : this()
            {
                SetArmInfo(arm);
            }

            public void SetArmInfo(Arm arm)
            {
                var certMgr = new CertificateManager();
                var armSyncInfoMgr = new ArmSyncInfoManager();
                var lastArmSyncInfo = armSyncInfoMgr.GetLastArmSyncInfo(arm);
                if (lastArmSyncInfo != null)
                {
                    // Without any recorded sync, lastKnownChange keeps its default of 0.
                    this.lastKnownChange = lastArmSyncInfo.LastChangeId;
                }
                var certStat = certMgr.GetCertificatesStatusCount(arm);
                // Each row holds a status code at index 0 and a count at index 1; only the five
                // listed statuses are kept, each in its own stat field, and others are ignored.
                foreach (var arr in certStat) {
                    if (arr == null) continue;
                    switch ((int)arr[0]) {
                        case (int)CertificateStatus.SisestatudVigadega: this.stat7 = (int)arr[1]; break;
                        case (int)CertificateStatus.SisestatudTTSsVeata: this.stat8 = (int)arr[1]; break;
                        case (int)CertificateStatus.SisestatudTTS: this.stat9 = (int)arr[1]; break;
                        case (int)CertificateStatus.SaadetudTRISVea: this.stat10 = (int)arr[1]; break;
                        case (int)CertificateStatus.OnBelmevelSalvestatud: this.stat11 = (int)arr[1]; break;
                        default: break;
                    }
                }

                try
                {
                    var wql = new WqlObjectQuery("Select * from Win32_Processor");
                    var searcher = new ManagementObjectSearcher(wql);
                    int i = 0;
                    foreach (ManagementObject mo in searcher.Get()) {
                        // Processor names are joined with single spaces, trimmed, and cut to 128
                        // characters.
                        this.cpu += (string)mo["Name"] +" ";
                        i++;
                    }
                    this.cpu = this.cpu.Trim();
                    if (this.cpu.Length > 128) {
                        this.cpu = this.cpu.Substring(0, 128);
                    }

                    wql = new WqlObjectQuery("SELECT * FROM Win32_OperatingSystem");
                    searcher = new ManagementObjectSearcher(wql);
                    foreach (ManagementObject mo in searcher.Get()) {
                        // WMI reports FreePhysicalMemory in kilobytes; dividing by 1024 gives
                        // megabytes, so 4194304 KB becomes "4096".
                        this.memory += ((ulong)mo["FreePhysicalMemory"] / 1024).ToString();
                        this.osVersion += (string)mo["Caption"] + " " + (string)mo["CSDVersion"];
                    }
                    // Caption and service pack text are joined and cut to 256 characters.
                    if (this.osVersion.Length > 256) {
                        this.osVersion = this.osVersion.Trim().Substring(0, 256);
                    }
                    
                    var fileLink = @"file:\";
                    var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
                    // The directory of the assembly's code base is expected to begin with file:\;
                    // that prefix is removed to give the program path.
                    this.programPath = path.Substring(fileLink.Length);
                    if (this.programPath.Length > 1024) {
                        this.programPath = this.programPath.Trim().Substring(0, 1024);
                    }
                    // The two characters after the prefix, the drive letter and colon such as C:,
                    // pick the logical disk to measure.
                    var disk = new ManagementObject(@"\root\cimv2:Win32_LogicalDisk.DeviceID='" + path.Substring(path.IndexOf(fileLink) + fileLink.Length, 2) + @"'");
                    // Bytes are divided by 1048576 to give megabytes; 500107862016 bytes gives
                    // "476940".
                    this.driveCapacity = ((ulong)disk["Size"] / 1048576).ToString();
                    this.freeSpace = ((ulong)disk["FreeSpace"] / 1048576).ToString();

                    var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP", false);
                    foreach (var name in key.GetSubKeyNames())
                    {
                        // The names of the subkeys under NDP are joined with spaces, then trimmed
                        // and cut to 128 characters.
                        this.netVersion += name +" ";
                    }
                    key.Close();
                    this.netVersion = this.netVersion.Trim();
                    if (this.netVersion.Length > 128)
                    {
                        this.netVersion = this.netVersion.Substring(0, 128);
                    }

                    // The default value of the http open command is read and cut to 1024
                    // characters.
                    this.defaultBrowser = Registry.GetValue(@"HKEY_CLASSES_ROOT\http\shell\open\command", null, null).ToString().Trim();
                    if (this.defaultBrowser.Length > 1024)
                    {
                        this.defaultBrowser = this.defaultBrowser.Substring(0, 1024);
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    }   
}
