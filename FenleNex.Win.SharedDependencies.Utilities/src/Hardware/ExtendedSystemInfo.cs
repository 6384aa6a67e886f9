/*
 * Holds facts about the machine: manufacturer, model, whether it is a virtual machine, and a
 * machine GUID, each as a freely settable property.
 */
using System;

namespace FenleNex.Win.SharedDependencies.Utilities.Hardware {
    public class ExtendedSystemInfo {
        private string m_Manufacturer;

        private string m_Model;

        /// <summary>
        /// Stays false and the strings stay null until a caller sets them.
        /// </summary>
        private bool m_IsVirtualMachine;

        private Guid m_MachineGuid;

        public string Manufacturer {
            get { return m_Manufacturer; }
            set { m_Manufacturer = value; }
        }

        public string Model {
            get { return m_Model; }
            set { m_Model = value; }
        }

        public bool IsVirtualMachine {
            get { return m_IsVirtualMachine; }
            set { m_IsVirtualMachine = value; }
        }

        public Guid MachineGuid {
            get { return m_MachineGuid; }
            set { m_MachineGuid = value; }
        }
    }
}
