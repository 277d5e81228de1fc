/*
 * Writes a small INI-style system file to a temp path, parses it with SystemFileReader and checks
 * the system settings, the equipment slots and the station entries it reads back.
 */
using System.IO;
using MaintenanceSoft.N8000;
using Xunit;

namespace MaintenanceSoft.Tests
{
    public class SystemFileReaderTests
    {
        [Fact]
        public void ReadsSystemUnitsAndStations()
        {
            string path = Path.GetTempFileName();
            // The lowercase "[equipment]" header still being read shows section names match
            // regardless of case.
            File.WriteAllText(path,
                "; a comment\n[SYSTEM]\nNAME=Plant A\nPASSWORD=1234\nPAGNODIGITS=3\nRESPONSEMODE=1\n" +
                "[equipment]\nNUMBER=1\nNAME=Main exchange\nTYPE=N-8000EX\nIPADDRESS=127.0.0.1\nSUBNETMASK=255.0.0.0\n" +
                "STATION=1,101,Lobby,N-8000RS\nSTATION=2,102,Office,N-8000RS\nSTATION=broken line\n" +
                "[EQUIPMENT]\nNUMBER=3\nNAME=Annex\nTYPE=N-8010EX\nIPADDRESS=127.0.0.3\n");

            SystemFileReader reader = new SystemFileReader(path);

            Assert.Equal("Plant A", reader.SystemName);
            Assert.Equal("1234", reader.Password);
            Assert.Equal(3, reader.PagNoDigits);
            Assert.Equal(1, reader.ResponseMode);
            // Three slots for NUMBER values 1 and 3: each unit sits at index NUMBER minus one, so
            // Annex lands at index 2 and index 1 stays null.
            Assert.Equal(3, reader.Equipments.Length);
            Assert.Null(reader.Equipments[1]);
            Assert.Empty(reader.EquipmentsExceptNull);
            SystemFileReader.Equipment main = reader.Equipments[0];
            Assert.Equal(1, main.EquipmentNumber);
            Assert.Equal("1", main.EquipmentNumberString);
            Assert.Equal("Main exchange", main.EquipmentName);
            Assert.Equal("N-8000EX", main.EquipmentType);
            Assert.Equal("127.0.0.1", main.IPAddress);
            Assert.Equal("255.0.0.0", main.SubnetMask);
            // "STATION=broken line" is dropped; good lines split as line number, station number,
            // name, type.
            Assert.Equal(2, main.Stations.Count);
            Assert.Equal(2, main.Stations[1].LineNumber);
            Assert.Equal("102", main.Stations[1].StationNumberString);
            Assert.Equal("Office", main.Stations[1].StationName);
            Assert.Equal("N-8000RS", main.Stations[1].StationType);
            Assert.Equal("Annex", reader.Equipments[2].EquipmentName);
            Assert.Empty(reader.Equipments[2].Stations);
        }
    }
}
