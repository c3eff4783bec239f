/*
 * Registers thirteen string sets with one localizer by calling each set's Register method in turn.
 */
namespace galvaVex.Physics.Localization
{
    internal static class Strings
    {
        /// <summary>
        /// Every call receives the same L instance, so all thirteen sets end up in that one
        /// localizer.
        /// </summary>
        public static void RegisterAll(ZensaVan.Localization.Localizer L)
        {
            StringsEn.Register(L);
            StringsKo.Register(L);
            StringsJa.Register(L);
            StringsDe.Register(L);
            StringsFr.Register(L);
            StringsIt.Register(L);
            StringsEs.Register(L);
            StringsZhCn.Register(L);
            StringsZhTw.Register(L);
            StringsCs.Register(L);
            StringsPl.Register(L);
            StringsPt.Register(L);
            StringsRu.Register(L);
        }
    }
}
