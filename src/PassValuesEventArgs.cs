using System;

namespace EvlaRel
{
    /// <summary>
    /// Carries the special register settings from SpecialSettingWindow back to the main window.
    /// </summary>
    public class PassValuesEventArgs : EventArgs
    {
        private readonly ParamStructureDef.S_SpecialRegCfg m_sSpecialParamCfg;

        public PassValuesEventArgs(ParamStructureDef.S_SpecialRegCfg sSpecialParamCfg)
        {
            m_sSpecialParamCfg = sSpecialParamCfg;
        }

        public ParamStructureDef.S_SpecialRegCfg SpecialParamCfg
        {
            get { return m_sSpecialParamCfg; }
        }
    }
}
