namespace galvaVex.ImagePacker
{
    public class lanviNex_Plugin : Rhino.PlugIns.PlugIn
    {
        public lanviNex_Plugin()
        {
            // Only the first instance constructed is stored, and any later construction leaves
            // Instance pointing at the first.
            if(Instance == null)
            {
                Instance = this;
            }
        }

        public static lanviNex_Plugin Instance { get; private set; }

        /// <summary>
        /// Loading always reports success and leaves errorMessage untouched.
        /// </summary>
        protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
        {
            return Rhino.PlugIns.LoadReturnCode.Success;
        }
    }
}
