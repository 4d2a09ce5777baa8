/*
 * Carries one asynchronous script result and the identifier passed with its request.
 */
using System;

namespace _obviRo
{
    public class Javascript_Asynchrone: EventArgs
    {
        public int Identifiant;
        public string Résultat;
    }
}
