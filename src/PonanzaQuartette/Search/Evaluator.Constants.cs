/*
 * Defines side numbers and piece-index upper bounds shared across the partial Evaluator class.
 */
namespace PonanzaQuartette.Search
{
    public static partial class Evaluator
    {
        const int Black = 0;
        const int White = 1;

        const int Piece1IndexMax = 1629;
        const int Piece2IndexMax = 1327635;
        const int Piece3IndexMax = 119487150;
    }
}
