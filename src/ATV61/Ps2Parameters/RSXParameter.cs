namespace Ps2Interpreter
{
    // This class is supposed to be internal because it is an utility to get
    // some info like the Family number when parsing an application function
    // it is therefore not ready to be export/reused in another project even
    // if from an OOP point of view it will have been the more correct way of doing
    internal class RSXParameter : Parameter
    {
        /// <summary>
        /// -1 marks Family and FamilyIndex as not yet assigned, which keeps them apart from a real
        /// 0.
        /// </summary>
        private int m_iFamily  = -1;
        private int m_iFamilyIndex = -1;
        /// <summary>
        /// These four start at 0, the same as a real first index, so unlike Family they carry no
        /// unset marker.
        /// </summary>
        private int m_iBlock;
        private int m_iBlockIndex;
        private int m_iAppFct;
        private int m_iAppFctIndex;

        public int Family
        {
            get { return m_iFamily; }
            set { m_iFamily = value; }
        }
        public int FamilyIndex
        {
            get { return m_iFamilyIndex; }
            set { m_iFamilyIndex = value; }
        }
        public int Block
        {
            get { return m_iBlock; }
            set { m_iBlock = value; }
        }
        public int BlockIndex
        {
            get { return m_iBlockIndex; }
            set { m_iBlockIndex = value; }
        }
        public int AppFct
        {
            get { return m_iAppFct; }
            set { m_iAppFct = value; }
        }
        public int AppFctIndex
        {
            get { return m_iAppFctIndex; }
            set { m_iAppFctIndex = value; }
        }
    }
}
