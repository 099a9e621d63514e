// Plays the desktop client: Example.exe host port user
using System;
using KNmSedesBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The command line is host, port and user name, in that order; fewer than three
            // arguments stop the run with an index error before anything is sent.
            KNmSedes sedes = new KNmSedes();
            sedes.Set_Appserver(args[0], args[1]);
            object usuario;
            string error;
            int resp = sedes.ProgramLogin(new object[] { args[2] }, out usuario, out error);
            Console.WriteLine("ProgramLogin: " + resp + " " + Texto(usuario) + " " + error);

            // Each row is its own object array inside the outer array. This is the shape Texto
            // renders as nested brackets.
            object filas = new object[] { new object[] { 1, "Bogota" }, new object[] { 2, "Medellin" } };
            int errores;
            object owner = null;
            Console.WriteLine("AS_ApplyUpdates: " + Texto(sedes.AS_ApplyUpdates("sedes", filas, 0, out errores, ref owner)) + ", errores " + errores);

            int leidas;
            object parametros = DBNull.Value;
            // The -1 count and the DBNull parameters are passed as they are. The result goes
            // straight to Texto.
            object datos = sedes.AS_GetRecords("sedes", -1, out leidas, 0, null, ref parametros, ref owner);
            Console.WriteLine("AS_GetRecords: " + leidas + " filas " + Texto(datos));

            Console.WriteLine("BuscarFechaServidor: " + sedes.BuscarFechaServidor());
            sedes.Dispose();
        }

        /// <summary>
        /// Renders a value as text, recursing into object arrays. For example, the filas value
        /// becomes "[[1, Bogota], [2, Medellin]]", DBNull prints as "Null", and a null value prints
        /// as an empty string, since Convert.ToString gives "" for null.
        /// </summary>
        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            if (arreglo == null)
            {
                return valor is DBNull ? "Null" : Convert.ToString(valor);
            }
            return "[" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "]";
        }
    }
}
