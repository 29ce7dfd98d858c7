/*
 * Mutable two-field holder; both fields are public and can be reassigned.
 */
namespace PonanzaQuartette
{
    public class Pair<T, U>
    {
        public T Fst;
        public U Snd;

        public Pair(T fst, U snd) { Fst = fst; Snd = snd; }
    }
}
