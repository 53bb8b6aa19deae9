using System;

namespace Dalrazo.Filtros
{

    public static class Utilidades
    {

        private static bool Iguales(char p_caracter1, char p_caracter2)
        {
            string v_caracter1 = new string(p_caracter1, 1);
            string v_caracter2 = new string(p_caracter2, 1);
            bool v_iguales = string.Equals(v_caracter1, v_caracter2, StringComparison.CurrentCultureIgnoreCase);
            return v_iguales;
        }

        public static unsafe bool OracleLike(this string p_texto, string p_patron)
        {
            if (p_texto is null) return false;
            fixed (char* _text = p_texto, _pattern = p_patron, _empty = string.Empty)
            {
                var text = _text;
                var pattern = _pattern;
                var v_caracterComodin = false;
                var v_comodinEnPatron = _empty;
                var v_reintentoEnTexto = _empty;

                while (*pattern != '\0')
                {
                    // Mientras encuentro % o _ hasta que no sea un comodín
                    while (*pattern == '%' || *pattern == '_')
                    {   // para los % anoto inicio
                        if (*pattern == '%')
                        {
                            v_caracterComodin = true;
                        }
                        // para los _ incremento el text
                        if (*pattern == '_')
                        {
                            if (*text == '\0') return false;
                            text++;
                        }
                        //% anulan comparaciones exactas
                        if (v_caracterComodin)
                        {
                            v_comodinEnPatron = pattern;
                        }
                        pattern++; // hasta el próximo
                    }
                    // \% o \_ o \\ valen por el carácter escapado, también tras los comodines
                    if (*pattern == '\\' && (pattern[1] == '%' || pattern[1] == '_' || pattern[1] == '\\')) pattern++;

                    // Para los %, ojo no hay que dejar comodines adelantados
                    if (v_caracterComodin)
                    {   // si estoy al final del texto es un fallo siempre
                        while (*text != '\0' && !Iguales(*pattern, *text)) text++; // hasta final o posible acierto
                                                                                   // significa que sólo quedó el % al final
                        if (*text == '\0' && *pattern == '\0') return true;
                        if (*text == '\0' && *pattern != '\0') return false;
                        v_reintentoEnTexto = text;
                        v_caracterComodin = false;
                    }

                    // Si ambos terminaron, acierto
                    if (*pattern == '\0' && *text == '\0') break;

                    // Las mirillas están donde deben
                    if (!Iguales(*pattern, *text) || (pattern[1] == '\0' && text[1] != '\0'))
                    {

                        // Reviso si eran del anterior % o es un fallo tal cual iba la cosa
                        if (*v_reintentoEnTexto == '\0' || v_reintentoEnTexto[1] == '\0')
                        {
                            return false;
                        }

                        // la mirilla del texto se reposiciona justo donde el comodín
                        // puede estar para intentar reproducirlo, tendrá que ser al siguiente
                        text = v_reintentoEnTexto;
                        // la mirilla del patrón se vuelve al comodín anterior
                        pattern = v_comodinEnPatron;
                        // a ver si estoy o no en un %
                        v_caracterComodin = true;
                    }
                    // siguiente caracter
                    text++;
                    pattern++;
                }
                // Los finiquitamos a ambos?
                return *text == '\0';
            }
        }
    }
}
