using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Reflection;
using Microsoft.EntityFrameworkCore;

namespace Dalrazo.Filtros
{
    /// <summary>
    /// Filtro genérico para comparación y concordancia de valores textuales con togglers como ',' (or) '--' (not).
    /// El contenido textual se interpreta como si el and/or se encontrara implícito.
    /// Ejemplo: A, B, C, D, CC..CG, <> BB significa (A or B or C or D or (CC ó CD ó CE ó CF ó CG) and (not BB))
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class FiltroDalrazo
    {
        private readonly INodoFiltro nodo;

        /// <summary>
        /// Constructor del filtro, a partir de las condiciones establecidas.
        /// </summary>
        /// <param name="p_condicion">Reglas del filtro.</param>
        public FiltroDalrazo(String p_condicion)
        {
            Compilador v_compilador = new Compilador();

            this.nodo = v_compilador.Compila(p_condicion);
        }

        #region Propiedades

        /// <summary>
        /// Nodo raíz del filtro.
        /// </summary>
        public INodoFiltro Nodo
        {
            get
            {
                return this.nodo;
            }
        }

        #endregion Propiedades

        #region Método ToString

        /// <summary>
        /// Representación textual del filtro. Imita al texto original.
        /// </summary>
        /// <returns>Representación textual del filtro.</returns>
        public override String ToString()
        {
            Impresor v_impresor = new Impresor();

            nodo.Acepta(v_impresor);

            return v_impresor.Texto;
        }

        #endregion Método ToString

        #region Conversión a expresión Linq

        /// <summary>
        /// Obtiene la expresión que representa el criterio del filtro.
        /// </summary>
        /// <param name="v_propiedad">Expresión que apunta a la propiedad en su forma nativa a comparar.</param>
        /// <param name="p_comparador">Definición del comparador.</param>
        /// <param name="p_conversor">Convertidor de texto a tipo de dato.</param>
        public Expression DameExpresion(Expression v_propiedad, Expression p_comparador, Delegate p_conversor, UsoDeExpresion p_usoDeExpresion = UsoDeExpresion.EvaluacionLocal)
        {
            Expresor v_expresador = new Expresor(v_propiedad, p_comparador, p_conversor, p_usoDeExpresion);

            nodo.Acepta(v_expresador);

            return v_expresador.Expr;
        }

        #endregion Conversión a expresión Linq

        #region Aplicación de reglas de evaluación

        /// <summary>
        /// Instancia una función que cumple las reglas del filtro y la aplica a un valor de otro tipo o clase.
        /// </summary>
        /// <typeparam name="T">Tipo de valor a comparar.</typeparam>
        /// <param name="p_valor">Objeto cuyos valores textuales (previamente convertidos a tipo T mediante la función p_convertidor) serán evaluados contra las reglas del filtro.</param>
        /// <param name="p_comparador">Comparador objetivo.</param>
        /// <param name="p_conversor">Función de conversión a tipo T.</param>
        /// <returns>Estado lógico de cumplimiento de las reglas del filtro.</returns>
        public Boolean Cumple<T>(T p_valor, IComparer<T> p_comparador, Func<String, T> p_conversor)
        {
            Evaluador<T> v_evaluador = new Evaluador<T>(p_comparador, p_conversor);

            nodo.Acepta(v_evaluador);

            return v_evaluador.Func(p_valor);
        }

        /// <summary>
        /// Instancia una función que cumple las reglas del filtro y la aplica a la cadena de texto provista.
        /// El comparador de texto por omisión es StringComparer.CurrentCultureIgnoreCase.
        /// </summary>
        /// <param name="p_valor">Texto a evaluar contra las reglas del filtro.</param>
        /// <returns>Estado lógico de cumplimiento de las reglas del filtro.</returns>
        public Boolean Cumple(String p_valor)
        {
            Evaluador<String> v_evaluador = new Evaluador<String>(StringComparer.CurrentCultureIgnoreCase, (p_texto => p_texto));

            nodo.Acepta(v_evaluador);

            return v_evaluador.Func(p_valor);
        }

        /// <summary>
        /// Instancia una función que cumple las reglas del filtro y la aplica a la cadena de texto provista.
        /// </summary>
        /// <param name="p_valor">Texto a evaluar contra las reglas del filtro.</param>
        /// <returns>Estado lógico de cumplimiento de las reglas del filtro.</returns>
        public Boolean Cumple(String p_valor, IComparer<String> p_comparador)
        {
            Evaluador<String> v_evaluador = new Evaluador<String>(p_comparador, (p_texto => p_texto));

            nodo.Acepta(v_evaluador);

            return v_evaluador.Func(p_valor);
        }

        /// <summary>
        /// Evalúa una cadena de texto contra las reglas del filtro.
        /// El comparador de texto por omisión es StringComparer.CurrentCultureIgnoreCase.
        /// El conversor del texto en el filtro al valor de cadena de texo a evaluar es la función de identidad.
        /// </summary>
        /// <param name="p_valor">Texto a evaluar contra las reglas del filtro.</param>
        /// <param name="p_condicion">Reglas de filtrado textual.</param>
        /// <returns>Estado lógico de cumplimiento de las reglas del filtro.</returns>
        public static Boolean Cumple(String p_valor, String p_condicion)
        {
            FiltroDalrazo v_filtro = new FiltroDalrazo(p_condicion);

            return v_filtro.Cumple(p_valor);
        }

        /// <summary>
        /// Evalúa una cadena de texto contra las reglas del filtro.
        /// El conversor del texto en el filtro al valor de cadena de texo a evaluar es la función de identidad.
        /// </summary>
        /// <param name="p_valor">Texto a evaluar contra las reglas del filtro.</param>
        /// <param name="p_condicion">Reglas de filtrado textual.</param>
        /// <returns>Estado lógico de cumplimiento de las reglas del filtro.</returns>
        public static Boolean Cumple(String p_valor, String p_condicion, IComparer<String> p_comparador)
        {
            FiltroDalrazo v_filtro = new FiltroDalrazo(p_condicion);

            return v_filtro.Cumple(p_valor, p_comparador);
        }

        #endregion Aplicación de reglas de evaluación

        #region Clase anidada interna Compilador

        /// <summary>
        /// Clase anidada privada para compilación del filtro a partir de la cadena de condiciones.
        /// </summary>
        private class Compilador
        {
            /// <summary>
            /// Tipo de lexema.
            /// </summary>
            private enum Simbolo
            {
                Fin, // Fin de cadena
                Literal, // Cualquier texto a buscar (priorizado como patrón si tiene _ ó %)
                Patron, // Literal con presencia de delimitadores de patrón SQL (_ ó %)
                Coma, // ,
                Rango, // .. (doble), especificador de rango en lugar de operador bidireccional
                Operador, // < > <= >=
                Distinto, // -- (doble) ó <> (operador distinto), operador unario de negación
            }

            /// <summary>
            /// Operadores de comparación.
            /// </summary>
            private static readonly Dictionary<String, NodoFiltroOperador> operadores = new Dictionary<String, NodoFiltroOperador>
            {
                { "<", NodoFiltroOperador.Menor },
                { ">", NodoFiltroOperador.Mayor },
                { "<=", NodoFiltroOperador.MenorIgual },
                { ">=", NodoFiltroOperador.MayorIgual },
            };

            /// <summary>
            /// Lexema actual.
            /// </summary>
            private Simbolo actual;

            /// <summary>
            /// Texto del lexema actual.
            /// </summary>
            private String lexema;

            #region Constructor

            /// <summary>
            /// Constructor de la clase compiladora.
            /// </summary>
            public Compilador()
            {
            }


            #endregion Constructor

            #region Método Compila

            /// <summary>
            /// Vuelve compilable la cadena textual provista.
            /// </summary>
            /// <param name="p_filtro">Texto de filtro a compilar.</param>
            /// <returns>Representación en instancias de los criterios del filtro.</returns>
            public unsafe INodoFiltro Compila(String p_filtro)
            {
                if (String.IsNullOrEmpty(p_filtro))
                    return NodoFiltroNulo.Predeterminado;

                fixed (Char* v_texto = p_filtro)
                {
                    Char* p = v_texto;
                        
                    Siguiente(ref p);

                    INodoFiltro v_condicion = CompilaDistinto(ref p);

                    while (actual == Simbolo.Coma)
                    {
                        Siguiente(ref p);

                        INodoFiltro v_proximo = CompilaDistinto(ref p);

                        if (v_condicion is NodoFiltroDistinto || v_proximo is NodoFiltroDistinto)
                            v_condicion = new NodoFiltroY(v_condicion, v_proximo);
                        else
                            v_condicion = AnadeAlternativa(v_condicion, v_proximo);
                    }

                    if (actual != Simbolo.Fin)
                        throw new Exception(String.Format("Texto o carácter inesperado: '{0}'.", lexema));

                    return v_condicion;
                }
            }

            /// <summary>
            /// Añade una alternativa sin negación a la disyunción de la condición, dejando las negaciones fuera de ella.
            /// </summary>
            /// <param name="p_condicion">Condición compilada hasta el momento.</param>
            /// <param name="p_alternativa">Nodo sin negación a añadir.</param>
            /// <returns>Nodo que representa la condición con la alternativa añadida.</returns>
            private static INodoFiltro AnadeAlternativa(INodoFiltro p_condicion, INodoFiltro p_alternativa)
            {
                if (p_condicion is NodoFiltroDistinto)
                    return new NodoFiltroY(p_condicion, p_alternativa);

                if (p_condicion is NodoFiltroY v_y)
                {
                    if (v_y.Segundo is NodoFiltroDistinto)
                        return new NodoFiltroY(AnadeAlternativa(v_y.Primero, p_alternativa), v_y.Segundo);
                    else
                        return new NodoFiltroY(v_y.Primero, AnadeAlternativa(v_y.Segundo, p_alternativa));
                }

                return new NodoFiltroO(p_condicion, p_alternativa);
            }

            /// <summary>
            /// Compila la unidad de búsqueda. Su comportamiento es distinto al modificador(condición).
            /// </summary>
            /// <param name="p">Puntero a los caracteres de la condición de búsqueda.</param>
            /// <returns>Nodo que representa el segmento de filtrado.</returns>
            private unsafe INodoFiltro CompilaDistinto(ref Char* p)
            {
                if (actual == Simbolo.Distinto)
                {
                    Siguiente(ref p);

                    INodoFiltro v_condicion = CompilaRango(ref p);

                    return new NodoFiltroDistinto(v_condicion);
                }
                else
                    return CompilaRango(ref p);
            }

            /// <summary>
            /// Compila la unidad de búsqueda.
            /// </summary>
            /// <param name="p">Puntero a los caracteres de la condición de búsqueda.</param>
            /// <returns>Nodo que representa el segmento de filtrado.</returns>
            private unsafe INodoFiltro CompilaRango(ref Char* p)
            {
                switch (actual)
                {
                    case Simbolo.Operador:
                        return CompilaCondicion(ref p);
                    case Simbolo.Literal:
                        {
                            String v_desde = lexema;

                            Siguiente(ref p);

                            if (actual != Simbolo.Rango)
                                return new NodoFiltroLiteral(v_desde);
                            else
                            {
                                Siguiente(ref p);

                                if (actual != Simbolo.Literal)
                                    throw new Exception("Se esperaba un literal.");

                                String v_hasta = lexema;

                                Siguiente(ref p);

                                return new NodoFiltroRango(v_desde, v_hasta);
                            }
                        }
                    case Simbolo.Patron:
                        {
                            String v_texto = lexema;

                            Siguiente(ref p);

                            return new NodoFiltroPatron(v_texto);
                        }
                    default:
                        throw new InvalidOperationException();
                }
            }

            /// <summary>
            /// Compila un modificador de rango de rangos.
            /// </summary>
            /// <param name="p">Puntero a los caracteres de la condición de búsqueda.</param>
            /// <returns>Nodo que representa el segmento de filtrado.</returns>
            private unsafe INodoFiltro CompilaCondicion(ref Char* p)
            {
                if (actual != Simbolo.Operador)
                    throw new InvalidOperationException("Se esperaba un operador.");

                String v_operador = lexema;

                Siguiente(ref p);

                if (actual != Simbolo.Literal)
                    throw new Exception(String.Format("Se esperaba un literal después de '{0}'.", v_operador));

                String v_literal = lexema;

                Siguiente(ref p);

                return new NodoFiltroComparacion(operadores[v_operador], v_literal);
            }

            #endregion Método Compila

            #region Métodos adicionales

            /// <summary>
            /// Obtiene el siguiente lexema.
            /// </summary>
            /// <param name="p">Puntero a los caracteres de la condición de búsqueda.</param>
            private unsafe void Siguiente(ref Char* p)
            {
                while (*p != '\0' && *p <= ' ') p++;

                lexema = "";

                switch (*p)
                {
                    case '\0':
                        actual = Simbolo.Fin;
                        break;
                    case ',':
                        actual = Simbolo.Coma;
                        lexema += (*p).ToString();
                        p++;
                        break;
                    case '.':
                        if (p[1] == '.')
                        {
                            actual = Simbolo.Rango;
                            lexema += "..";
                            p += 2;
                        }
                        else
                            DameLiteral(ref p);
                        break;
                    case '<':
                        lexema += (*p).ToString();
                        p++;
                        switch (*p)
                        {
                            case '>':
                                actual = Simbolo.Distinto;
                                lexema += (*p).ToString();
                                p++;
                                break;
                            case '=':
                                actual = Simbolo.Operador;
                                lexema += (*p).ToString();
                                p++;
                                break;
                            default:
                                actual = Simbolo.Operador;
                                break;
                        }
                        break;
                    case '>':
                        actual = Simbolo.Operador;
                        lexema += (*p).ToString();
                        p++;
                        switch (*p)
                        {
                            case '=':
                                lexema += (*p).ToString();
                                p++;
                                break;
                        }
                        break;
                    case '-':
                        if (p[1] == '-')
                        {
                            actual = Simbolo.Distinto;
                            lexema += "--";
                            p += 2;
                        }
                        else
                            DameLiteral(ref p);
                        break;
                    case '"': // Texto con cualquier carácter delimitado por comillas simples ó dobles.
                    case '\'':
                        DameLiteralDelimitado(ref p);
                        break;
                    default:
                        DameLiteral(ref p);
                        break;
                }
            }

            /// <summary>
            /// Lee el texto de un literal que se encuentra delimitado por un carácter. Las comillas dobles se dejan pasar como caracter.
            /// </summary>
            /// <param name="p">Puntero al texto que se procesa.</param>
            private unsafe void DameLiteralDelimitado(ref Char* p)
            {
                actual = Simbolo.Literal;
                lexema = "";

                Char v_comilla = *p;

                p++;

                while (!(*p == '\0' || (*p == v_comilla)) || (*p == v_comilla && p[1] == v_comilla))
                {
                    if (*p == v_comilla)
                        p++;
                    else if (*p == '_' || *p == '%')
                        actual = Simbolo.Patron;

                    lexema += (*p).ToString();
                    p++;
                }

                if (*p == '\0')
                    throw new Exception(String.Format("Se esperaba delimitador '{0}'.", v_comilla));
                p++;
            }

            /// <summary>
            /// Lee el texto de un literal desde el primer carácter no blanco. Finaliza al encontrar un separador.
            /// </summary>
            /// <param name="p">Puntero al texto que se procesa.</param>
            private unsafe void DameLiteral(ref Char* p)
            {

                actual = Simbolo.Literal;
                lexema = "";

                while (*p != '\0' && *p != ',')
                {
                    if (*p == '.' && p[1] == '.')
                        return;

                    if (*p == '_' || *p == '%')
                        actual = Simbolo.Patron;

                    lexema += (*p).ToString();
                    p++;
                }
            }

            #endregion Métodos adicionales
        }

        #endregion Clase anidada interna Compilador

        #region Clase anidada interna Impresor

        /// <summary>
        /// Imprime los criterios considerándolos como si el operador lógico se encontrara implícito.
        /// Los literales y rangos son idénticos a la entrada textual.
        /// Los rangos son reproducidos usando '->' como separador.
        /// Ejemplo: A, B, C, D, CC..CG, <> BB significa (A or B or C or D or (CC ó CD ó CE ó CF ó CG) and (not BB))
        /// </summary>
        private class Impresor : IVisitanteNodoFiltro
        { 
            /// <summary>
            /// Diccionario de reglas de impresion para los distintos operadores.
            /// </summary>
            private static readonly Dictionary<NodoFiltroOperador, String> operadores = new Dictionary<NodoFiltroOperador, String>
            {
                { NodoFiltroOperador.Menor, "<" },
                { NodoFiltroOperador.Mayor, ">" },
                { NodoFiltroOperador.MenorIgual, "<=" },
                { NodoFiltroOperador.MayorIgual, ">=" },
            };

            /// <summary>
            /// Texto de regreso con la impresión del filtro.
            /// </summary>
            private readonly StringBuilder texto;

            /// <summary>
            /// Constructor de la clase impresora.
            /// </summary>
            public Impresor()
            {
                texto = new StringBuilder();
            }

            /// <summary>
            /// Lógica de impresión a secuencia de caracteres para los nodos que representan a comparaciones.
            /// </summary>
            /// <param name="p_nodo">Entrada-salida de la imprenta.</param>
            public void Visita(NodoFiltroComparacion p_nodo)
            {
                String v_operador = operadores[p_nodo.Operador];

                texto.AppendFormat("{0}{1}", v_operador, p_nodo.Texto);
            }

            /// <summary>
            /// Lógica de impresión a secuencia de caracteres para los nodos que representan negaciones.
            /// </summary>
            /// <param name="p_nodo">Entrada-salida de la imprenta.</param>
            public void Visita(NodoFiltroDistinto p_nodo)
            {
                texto.Append("<>");

                p_nodo.Valor.Acepta(this);
            }

            /// <summary>
            /// Lógica de impresión a secuencia de caracteres para los nodos que representan disyunciones.
            /// </summary>
            /// <param name="p_nodo">Entrada-salida de la imprenta.</param>
            public void Visita(NodoFiltroO p_nodo)
            {
                p_nodo.Primero.Acepta(this);

                texto.Append(" o ");

                p_nodo.Segundo.Acepta(this);
            }

            /// <summary>
            /// Lógica de impresión a secuencia de caracteres para los nodos que representan conjunciones.
            /// </summary>
            /// <param name="p_nodo">Entrada-salida de la imprenta.</param>
            public void Visita(NodoFiltroY p_nodo)
            {
                p_nodo.Primero.Acepta(this);

                texto.Append(" y ");

                p_nodo.Segundo.Acepta(this);
            }

            /// <summary>
            /// Lógica de impresión a secuencia de caracteres para los nodos que representan patrones.
            /// </summary>
            /// <param name="p_nodo">Entrada-salida de la imprenta.</param>
            public void Visita(NodoFiltroPatron p_nodo)
            {
                texto.Append(p_nodo.Texto);
            }

            /// <summary>
            /// Lógica de impresión a secuencia de caracteres para los nodos que representan literales.
            /// </summary>
            /// <param name="p_nodo">Entrada-salida de la imprenta.</param>
            public void Visita(NodoFiltroLiteral p_nodo)
            {
                texto.Append(p_nodo.Texto);
            }

            /// <summary>
            /// Lógica de impresión a secuencia de caracteres para los nodos nulos.
            /// </summary>
            /// <param name="p_nodo">Entrada-salida de la imprenta.</param>
            public void Visita(NodoFiltroNulo p_nodo)
            {
            }

            /// <summary>
            /// Lógica de impresión a secuencia de caracteres para los nodos que representan rangos.
            /// </summary>
            /// <param name="p_nodo">Entrada-salida de la imprenta.</param>
            public void Visita(NodoFiltroRango p_nodo)
            {
                texto.AppendFormat("{0} -> {1}", p_nodo.Desde, p_nodo.Hasta);
            }

            /// <summary>
            /// Texto de salida.
            /// </summary>
            public String Texto
            {
                get
                {
                    return texto.ToString();
                }
            }
        }

        #endregion Clase anidada interna Impresor

        #region Clase anidada interna Evaluador

        /// <summary>
        /// Evalúa las reglas del filtro a un valor arbitrario en el elemento de regreso.
        /// </summary>
        /// <typeparam name="T">Tipo de dato al cual se le aplicarán los criterios del filtro.</typeparam>
        private class Evaluador<T> : IVisitanteNodoFiltro
        {
            /// <summary>
            /// Convertidor del texto en el nodo a la representación de tipo T mediante la función proporcionada.
            /// </summary>
            private readonly Func<String, T> convertidor;

            /// <summary>
            /// Comparador del filtro.
            /// </summary>
            private readonly IComparer<T> comparador;

            /// <summary>
            /// Método a evaluar.
            /// </summary>
            public Predicate<T> Func { get; private set; }

            /// <summary>
            /// Constructor de la clase evaluadora.
            /// </summary>
            /// <param name="p_comparador">Comparador a aplicar.</param>
            /// <param name="p_convertidor">Función convertidora de texto a tipo T, tipo de dato a comparar.</param>
            public Evaluador(IComparer<T> p_comparador, Func<String, T> p_convertidor)
            {
                this.comparador = p_comparador;
                this.convertidor = p_convertidor;

                Func = new Predicate<T>(p_valor => true);
            }

            /// <summary>
            /// Lógica de evaluación del nodo de comparación proporcionado.
            /// </summary>
            /// <param name="p_nodo">Nodo de comparación.</param>
            public void Visita(NodoFiltroComparacion p_nodo)
            {
                IComparer<T> v_comparador = comparador;
                Func<String, T> v_convertidor = convertidor;
                String v_valor2 = p_nodo.Texto;

                switch (p_nodo.Operador)
                {
                    case NodoFiltroOperador.Menor:
                        Func = new Predicate<T>(p_valor1 =>
                        {
                            Int32 v_resultado = v_comparador.Compare(p_valor1, v_convertidor(v_valor2));

                            if (v_resultado == Int32.MaxValue)
                                v_resultado = +1;

                            return v_resultado < 0;
                        });
                        break;
                    case NodoFiltroOperador.MenorIgual:
                        Func = new Predicate<T>(p_valor1 =>
                        {
                            Int32 v_resultado = v_comparador.Compare(p_valor1, v_convertidor(v_valor2));

                            if (v_resultado == Int32.MaxValue)
                                v_resultado = +1;

                            return v_resultado <= 0;
                        });
                        break;
                    case NodoFiltroOperador.Mayor:
                        Func = new Predicate<T>(p_valor1 =>
                        {
                            Int32 v_resultado = v_comparador.Compare(p_valor1, v_convertidor(v_valor2));

                            if (v_resultado == Int32.MaxValue)
                                v_resultado = -1;

                            return v_resultado > 0;
                        });
                        break;
                    case NodoFiltroOperador.MayorIgual:
                        Func = new Predicate<T>(p_valor1 =>
                        {
                            Int32 v_resultado = v_comparador.Compare(p_valor1, v_convertidor(v_valor2));

                            if (v_resultado == Int32.MaxValue)
                                v_resultado = -1;

                            return v_resultado >= 0;
                        });
                        break;
                    default:
                        throw new InvalidOperationException("Operador incorrecto.");
                }
            }

            /// <summary>
            /// Lógica de evaluación del nodo de negación.
            /// </summary>
            /// <param name="p_nodo">Nodo de negación.</param>
            public void Visita(NodoFiltroDistinto p_nodo)
            {
                p_nodo.Valor.Acepta(this);

                Predicate<T> v_func = Func;

                Func = new Predicate<T>(p_valor => !v_func(p_valor));
            }

            /// <summary>
            /// Lógica de evaluación del nodo de patrones.
            /// </summary>
            /// <param name="p_nodo">Nodo de patrón.</param>
            public void Visita(NodoFiltroPatron p_nodo)
            {
                String v_patron = p_nodo.Texto;

                Func = new Predicate<T>(p_valor => Utilidades.OracleLike(Convert.ToString(p_valor), v_patron));
            }

            /// <summary>
            /// Lógica de evaluación del nodo de disyunción.
            /// </summary>
            /// <param name="p_nodo">Nodo de disyunción.</param>
            public void Visita(NodoFiltroO p_nodo)
            {
                p_nodo.Primero.Acepta(this);

                Predicate<T> v_func1 = Func;

                p_nodo.Segundo.Acepta(this);

                Predicate<T> v_func2 = Func;

                Func = new Predicate<T>(p_valor => v_func1(p_valor) || v_func2(p_valor));
            }

            /// <summary>
            /// Lógica de evaluación del nodo de conjunción.
            /// </summary>
            /// <param name="p_nodo">Nodo de conjunción.</param>
            public void Visita(NodoFiltroY p_nodo)
            {
                p_nodo.Primero.Acepta(this);

                Predicate<T> v_func1 = Func;

                p_nodo.Segundo.Acepta(this);

                Predicate<T> v_func2 = Func;

                Func = new Predicate<T>(p_valor => v_func1(p_valor) && v_func2(p_valor));
            }

            /// <summary>
            /// Lógica de evaluación del nodo de literales.
            /// </summary>
            /// <param name="p_nodo">Nodo de literales.</param>
            public void Visita(NodoFiltroLiteral p_nodo)
            {
                IComparer<T> v_comparador = comparador;
                Func<String, T> v_convertidor = convertidor;
                String v_literal = p_nodo.Texto;

                Func = new Predicate<T>(p_valor => v_comparador.Compare(p_valor, v_convertidor(v_literal)) == 0);
            }

            /// <summary>
            /// Lógica de evaluación del nodo nulo.
            /// </summary>
            public void Visita(NodoFiltroNulo p_nodo)
            {
            }

            /// <summary>
            /// Lógica de evaluación del nodo de rangos.
            /// </summary>
            /// <param name="p_nodo">Nodo de rangos.</param>
            public void Visita(NodoFiltroRango p_nodo)
            {
                IComparer<T> v_comparador = comparador;
                Func<String, T> v_convertidor = convertidor;
                String v_desde = p_nodo.Desde;
                String v_hasta = p_nodo.Hasta;

                Func = new Predicate<T>(p_valor => v_comparador.Compare(p_valor, v_convertidor(v_desde)) >= 0 && !(v_comparador.Compare(p_valor, v_convertidor(v_hasta)) > 0));
            }
        }

        #endregion Clase anidada interna Evaluador

        #region Clase anidada interna Expresor

        /// <summary>
        /// Visitante del filtro para conversión a árbol de expresión.
        /// Se aplica la lógica del visitante para generar un árbol que representa los criterios del filtro.
        /// </summary>
        private class Expresor : IVisitanteNodoFiltro
        {
            /// <summary>
            /// Método para conversión de texto a tipo de dato de la propiedad.
            /// </summary>
            private readonly Delegate convertidor;

            /// <summary>
            /// Método comparador de valores de la propiedad.
            /// </summary>
            private readonly Expression comparador;

            /// <summary>
            /// Expresión que representa la propiedad proveniente de la interfaz de comparación.
            /// </summary>
            private readonly Expression propiedad;

            /// <summary>
            /// Método de comparación de valores en la interfaz de comparación.
            /// </summary>
            private readonly MethodInfo metodoComparar;

            /// <summary>
            /// Interpretación para la presencia de comodines para contenidos en el árbol resultante.
            /// </summary>
            private readonly UsoDeExpresion usoDeExpresion;

            /// <summary>
            /// Árbol de expresión con la condición que representa el filtro.
            /// </summary>
            public Expression Expr { get; private set; }

            /// <summary>
            /// Constructor de la clase expresora.
            /// </summary>
            /// <param name="p_propiedad">Campo textual a evaluar.</param>
            /// <param name="p_comparador">Objetico guía que define el método de comparación.</param>
            /// <param name="p_convertidor">Método que convierte texto a valor del tipo de dato del parámetro p_propiedad.</param>
            /// <param name="p_usoDeExpresion">Interpretación para la presencia de comodines para contenidos en el árbol resultante.</param>
            public Expresor(Expression p_propiedad, Expression p_comparador, Delegate p_convertidor, UsoDeExpresion p_usoDeExpresion)
            {
                this.comparador = p_comparador;
                this.convertidor = p_convertidor;
                this.propiedad = p_propiedad;
                this.metodoComparar = p_comparador.Type.GetMethod("Compare", new Type[] { p_propiedad.Type, p_propiedad.Type });
                this.usoDeExpresion = p_usoDeExpresion;
                this.Expr = Expression.Constant(true);
            }

            /// <summary>
            /// Lógica del visitante que convierte un nodo de comparación a una expresión Linq.
            /// </summary>
            /// <param name="p_nodo"></param>
            public void Visita(NodoFiltroComparacion p_nodo)
            {
                Object v_valor = convertidor.DynamicInvoke(p_nodo.Texto);
                UnaryExpression v_literal = Expression.Convert(Expression.Constant(v_valor), propiedad.Type);
                MethodCallExpression v_comparacion = Expression.Call(this.comparador, metodoComparar, propiedad, v_literal);

                switch (p_nodo.Operador)
                {
                    case NodoFiltroOperador.Menor:
                        Expr = Expression.LessThan(v_comparacion, Expression.Constant(0));
                        break;
                    case NodoFiltroOperador.MenorIgual:
                        Expr = Expression.LessThanOrEqual(v_comparacion, Expression.Constant(0));
                        break;
                    case NodoFiltroOperador.Mayor:
                        Expr = Expression.GreaterThan(v_comparacion, Expression.Constant(0));
                        break;
                    case NodoFiltroOperador.MayorIgual:
                        Expr = Expression.GreaterThanOrEqual(v_comparacion, Expression.Constant(0));
                        break;
                    default:
                        throw new InvalidOperationException("Operador incorrecto.");
                }
            }

            /// <summary>
            /// Lógica del visitante que convierte un nodo de negación a una expresión Linq.
            /// </summary>
            /// <param name="p_nodo"></param>
            public void Visita(NodoFiltroDistinto p_nodo)
            {
                p_nodo.Valor.Acepta(this);

                Expr = Expression.Not(Expr);
            }

            /// <summary>
            /// Lógica del visitante que convierte un nodo de patrones a una expresión Linq.
            /// </summary>
            /// <param name="p_nodo"></param>
            public void Visita(NodoFiltroPatron p_nodo)
            {
                Object v_valor = convertidor.DynamicInvoke(p_nodo.Texto);

                switch (usoDeExpresion)
                {
                    case UsoDeExpresion.EvaluacionLocal:
                        {
                            MethodInfo v_funcion = typeof(Utilidades).GetMethod("OracleLike", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, null, new Type[] {typeof(String), typeof(String) }, new ParameterModifier[] { });

                            Expr = Expression.Call(v_funcion, this.propiedad, Expression.Constant(v_valor));
                        }
                        break;
                    case UsoDeExpresion.EvaluacionEF:
                        {
                            MethodInfo v_funcion = typeof(DbFunctionsExtensions).GetMethod("Like", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, null, new Type[] { typeof(DbFunctions), typeof(String), typeof(String) }, new ParameterModifier[] { });

                            Expr = Expression.Call(v_funcion, Expression.Convert(Expression.Constant(null), typeof(DbFunctions)), this.propiedad, Expression.Constant(v_valor));
                        }
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }

            /// <summary>
            /// Lógica del visitante que convierte un nodo de disyunción a una expresión Linq.
            /// </summary>
            /// <param name="p_nodo"></param>
            public void Visita(NodoFiltroO p_nodo)
            {
                p_nodo.Primero.Acepta(this);

                Expression expr1 = Expr;

                p_nodo.Segundo.Acepta(this);

                Expression expr2 = Expr;

                Expr = Expression.OrElse(expr1, expr2);
            }

            /// <summary>
            /// Lógica del visitante que convierte un nodo de conjunción a una expresión Linq.
            /// </summary>
            /// <param name="p_nodo"></param>
            public void Visita(NodoFiltroY p_nodo)
            {
                p_nodo.Primero.Acepta(this);

                Expression expr1 = Expr;

                p_nodo.Segundo.Acepta(this);

                Expression expr2 = Expr;

                Expr = Expression.AndAlso(expr1, expr2);
            }

            /// <summary>
            /// Lógica del visitante que convierte un nodo de literales a una expresión Linq.
            /// </summary>
            /// <param name="p_nodo"></param>
            public void Visita(NodoFiltroLiteral p_nodo)
            {
                Object v_valor = convertidor.DynamicInvoke(p_nodo.Texto);
                UnaryExpression v_literal = Expression.Convert(Expression.Constant(v_valor), propiedad.Type);
                MethodCallExpression v_comparacion = Expression.Call(this.comparador, metodoComparar, this.propiedad, v_literal);

                Expr = Expression.Equal(v_comparacion, Expression.Constant(0));
            }

            /// <summary>
            /// Lógica del visitante que convierte un nodo nulo a una expresión Linq.
            /// </summary>
            /// <param name="p_nodo"></param>
            public void Visita(NodoFiltroNulo p_nodo)
            {
            }

            /// <summary>
            /// Lógica del visitante que convierte un nodo de rangos a una expresión Linq.
            /// </summary>
            /// <param name="p_nodo"></param>
            public void Visita(NodoFiltroRango p_nodo)
            {
                Object v_desde = convertidor.DynamicInvoke(p_nodo.Desde);
                Object v_hasta = convertidor.DynamicInvoke(p_nodo.Hasta);

                UnaryExpression v_literal_desde = Expression.Convert(Expression.Constant(v_desde), propiedad.Type);
                UnaryExpression v_literal_hasta = Expression.Convert(Expression.Constant(v_hasta), propiedad.Type);
                MethodCallExpression v_comparacion_desde = Expression.Call(this.comparador, metodoComparar, propiedad, v_literal_desde);
                MethodCallExpression v_comparacion_hasta = Expression.Call(this.comparador, metodoComparar, propiedad, v_literal_hasta);
                Expression v_desde_expr = Expression.GreaterThanOrEqual(v_comparacion_desde, Expression.Constant(0));
                Expression v_hasta_expr = Expression.LessThanOrEqual(v_comparacion_hasta, Expression.Constant(0));

                Expr = Expression.AndAlso(v_desde_expr, v_hasta_expr);
            }

        }

        #endregion Clase anidada interna Expresor

        /// <summary>
        /// Uso del árbol de expresión.
        /// </summary>
        public enum UsoDeExpresion
        {

            /// <summary>
            /// El uso de la expresión es en .Net local, con funciones auxiliares de evaluación.
            /// </summary>
            EvaluacionLocal,
         
            /// <summary>
            /// El uso de la expresión es en Entity Framework, sin procedimientos auxiliares de evaluación.
            /// </summary>
            EvaluacionEF,
        }
    }
}
