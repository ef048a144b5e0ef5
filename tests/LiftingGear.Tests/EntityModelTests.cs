/*
 * Checks two behaviours of the entity models. First, Newtonsoft serialization leaves out the
 * device-only key and the change flag but keeps the rest. Second, IsModified is raised only by a
 * real change: on the hours record, setting a value to the null it already holds does not count.
 * On container equipment, a first fill of an empty serial does not count, but overwriting a serial
 * does.
 */
using DORVERIX.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LiftingGear.Tests
{
    public class EntityModelTests
    {
        [Fact]
        public void DeviceLocalKeyAndDirtyFlagStayOutOfTheServerPayload()
        {
            var equipment = new ContainerEquipmentModel { LocalContainerEquipmentId = 7, LocalItemId = 3, SerialNumber = "SN-1" };

            // Parsing the JSON back into a JObject lets the test ask which property names the
            // serializer actually wrote.
            var payload = JObject.Parse(JsonConvert.SerializeObject(equipment));

            Assert.False(payload.ContainsKey("LocalContainerEquipmentId"));
            Assert.False(payload.ContainsKey("IsModified"));
            Assert.Equal(3, (int)payload["LocalItemId"]);
            Assert.Equal("SN-1", (string)payload["SerialNumber"]);
        }

        [Fact]
        public void OnlyARealChangeOfHoursMarksTheRecordModified()
        {
            var hours = new IRATAHoursModel();

            hours.OS_RopeHrs = null;
            Assert.False(hours.IsModified);

            hours.OS_RopeHrs = 2.5m;
            Assert.True(hours.IsModified);
        }

        [Fact]
        public void FillingContainerEquipmentIsNoEditButOverwritingIs()
        {
            var equipment = new ContainerEquipmentModel();

            equipment.SerialNumber = "SN-1";
            Assert.False(equipment.IsModified);

            equipment.SerialNumber = "SN-2";
            Assert.True(equipment.IsModified);
        }
    }
}
