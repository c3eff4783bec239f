/*
 * Registers the Portuguese text for the balance analysis, simulation, image sequence and friction
 * table interface with a ZensaVan Localizer. One static Register method makes one RegSTR call per
 * key. Each call passes an English key string followed by a (culture, text) tuple for pt-PT and
 * then one for pt-BR. The class keeps no state of its own. Many texts are composite format
 * strings, so their numbered placeholders must keep the same indices in both variants and match
 * the arguments supplied wherever the key is formatted.
 */
namespace galvaVex.Physics.Localization;

/// <summary>Strings do lorneVo em Português (PT e BR).</summary>
internal static class StringsPt
{
	/// <summary>
	/// Every call in this method has the same shape: the key first, then exactly two tuples, with
	/// pt-PT always before pt-BR. When a key is added, give it both cultures in that order. Where
	/// the two variants are identical, the text is still written out twice rather than shared, so
	/// an edit to one must be copied to the other by hand.
	/// </summary>
	public static void Register(ZensaVan.Localization.Localizer L)
	{
		// The key is the exact English string the text is registered under. Renaming a key here
		// without renaming it wherever it is looked up separates the two, even though the
		// Portuguese text itself is unchanged.
		L.RegSTR("Select solid objects to analyze balance",
			("pt-PT", "Selecione os sólidos para analisar o equilíbrio"),
			("pt-BR", "Selecione os sólidos para analisar o equilíbrio"));

		// {0} is a count of objects. The "objeto(s)" form serves both singular and plural, so the
		// same string reads correctly for 1 and for 12 without a separate plural key.
		L.RegSTR("Invalid objects selected",
			("pt-PT", "{0} objeto(s) não são sólidos fechados. Foram agora selecionados — corrija-os e execute novamente."),
			("pt-BR", "{0} objeto(s) não são sólidos fechados. Foram agora selecionados — corrija-os e execute novamente."));

		L.RegSTR("Nothing to analyze",
			("pt-PT", "Nada a analisar."),
			("pt-BR", "Nada a analisar."));

		L.RegSTR("Mass is zero",
			("pt-PT", "A massa total é zero — o centro de massa não está definido."),
			("pt-BR", "A massa total é zero — o centro de massa não está definido."));

		// Six placeholders, {0} to {5}, appear in order: the body count, the ground choice, the
		// body division, the accuracy, the contact tolerance and the elapsed milliseconds. For
		// example, the arguments 3, "Auto", "Por objeto", "Exata", 0.01 and 42 give "---
		// BalanceSim: 3 corpo(s)   Solo=Auto  Corpos=Por objeto  Precisão=Exata  tolContacto=0.01
		// (42 ms)".
		L.RegSTR("Analysis header",
			("pt-PT", "--- BalanceSim: {0} corpo(s)   Solo={1}  Corpos={2}  Precisão={3}  tolContacto={4}   ({5} ms)"),
			("pt-BR", "--- BalanceSim: {0} corpo(s)   Solo={1}  Corpos={2}  Precisão={3}  tolContacto={4}   ({5} ms)"));

		// {0}/{1} reads as position and total. For example, 2 and 5 give "[Corpo 2/5]". {2} is
		// followed by the top group and {3} by the pieces, so all four arguments are needed for
		// the string to format.
		L.RegSTR("Body header",
			("pt-PT", "[Corpo {0}/{1}]  grupo superior: {2}   peças: {3}"),
			("pt-BR", "[Corpo {0}/{1}]  grupo superior: {2}   peças: {3}"));

		// The two leading spaces indent this line under a body header. The degree sign follows
		// {1}, so the angle argument has to be a bare number. If the unit were included in the
		// argument, it would print twice.
		L.RegSTR("Verdict line",
			("pt-PT", "  {0}   ângulo de tombamento: {1}°   margem: {2}"),
			("pt-BR", "  {0}   ângulo de tombamento: {1}°   margem: {2}"));

		// These five verdict words are registered under uppercase English keys. Both cultures
		// share one spelling for each of them.
		L.RegSTR("STABLE", ("pt-PT", "ESTÁVEL"), ("pt-BR", "ESTÁVEL"));
		L.RegSTR("MARGINAL", ("pt-PT", "NO LIMITE"), ("pt-BR", "NO LIMITE"));
		L.RegSTR("UNSTABLE", ("pt-PT", "INSTÁVEL"), ("pt-BR", "INSTÁVEL"));
		L.RegSTR("ROLLING", ("pt-PT", "ROLA"), ("pt-BR", "ROLA"));
		L.RegSTR("SUPPORTED", ("pt-PT", "APOIADO"), ("pt-BR", "APOIADO"));

		// This is the first text whose two variants differ. pt-PT uses "assenta noutro corpo" and
		// pt-BR uses "se apoia em outro corpo". The meaning is the same, but the wording has to be
		// kept apart per culture.
		L.RegSTR("Compact supported",
			("pt-PT", "  assenta noutro corpo — os valores medidos a partir do solo não se aplicam"),
			("pt-BR", "  se apoia em outro corpo — os valores medidos a partir do solo não se aplicam"));

		// These three short labels are identical in both cultures. They sit next to the longer
		// tooltip keys that begin with "Tip", which are registered separately.
		L.RegSTR("Show labels", ("pt-PT", "Mostrar etiquetas"), ("pt-BR", "Mostrar etiquetas"));
		L.RegSTR("Button edit", ("pt-PT", "Editar"), ("pt-BR", "Editar"));
		L.RegSTR("Show support", ("pt-PT", "Apoio"), ("pt-BR", "Apoio"));

		L.RegSTR("Tip show support",
			("pt-PT", "Mostra o polígono de apoio e o eixo crítico de tombamento."),
			("pt-BR", "Mostra o polígono de apoio e o eixo crítico de tombamento."));

		L.RegSTR("Show center", ("pt-PT", "Centro"), ("pt-BR", "Centro"));

		L.RegSTR("Tip show center",
			("pt-PT", "Mostra o centro de massa, a linha de gravidade e onde ela chega."),
			("pt-BR", "Mostra o centro de massa, a linha de gravidade e onde ela chega."));

		L.RegSTR("Show force", ("pt-PT", "Carga"), ("pt-BR", "Carga"));

		L.RegSTR("Tip show force",
			("pt-PT", "Mostra as setas de carga, o eixo em torno do qual tombariam o corpo e o fator de segurança."),
			("pt-BR", "Mostra as setas de carga, o eixo em torno do qual tombariam o corpo e o fator de segurança."));

		// From here on, the sequence texts split by culture in the verb for saving: pt-PT uses
		// "Guardar" and pt-BR uses "Salvar". The same split recurs in the progress, saved and
		// capped messages further down, so an edit should keep each variant consistent with the
		// rest of its culture.
		L.RegSTR("Button sequence", ("pt-PT", "Guardar imagens…"), ("pt-BR", "Salvar imagens…"));

		L.RegSTR("Tip sequence",
			("pt-PT", "Guarda o movimento como imagens numeradas, captadas da vista no modo de visualização atual. Para ter só os objetos, desligue primeiro os itens de visualização."),
			("pt-BR", "Salva o movimento como imagens numeradas, captadas da vista no modo de exibição atual. Para ter só os objetos, desligue antes os itens de exibição."));

		L.RegSTR("Sequence title", ("pt-PT", "Guardar sequência"), ("pt-BR", "Salvar sequência"));
		L.RegSTR("Sequence folder", ("pt-PT", "Pasta"), ("pt-BR", "Pasta"));
		L.RegSTR("Sequence prefix", ("pt-PT", "Prefixo"), ("pt-BR", "Prefixo"));
		L.RegSTR("Sequence format", ("pt-PT", "Formato"), ("pt-BR", "Formato"));
		// The term for one frame differs by culture: "Fotogramas" in pt-PT and "Quadros" in pt-BR.
		L.RegSTR("Sequence fps", ("pt-PT", "Fotogramas por segundo"), ("pt-BR", "Quadros por segundo"));

		// {0} is an image count and {1} a duration in seconds. For example, 120 and 4 give "120
		// imagens (4 s de movimento)".
		L.RegSTR("Sequence count",
			("pt-PT", "{0} imagens ({1} s de movimento)"),
			("pt-BR", "{0} imagens ({1} s de movimento)"));

		// {0} is the full image count and {1} the number actually kept. With 900 and 600, the text
		// reads "900 imagens — só as primeiras 600 serão guardadas" in pt-PT, or "salvas" in
		// pt-BR.
		L.RegSTR("Sequence count capped",
			("pt-PT", "{0} imagens — só as primeiras {1} serão guardadas"),
			("pt-BR", "{0} imagens — só as primeiras {1} serão salvas"));

		L.RegSTR("Sequence transparent", ("pt-PT", "Fundo transparente"), ("pt-BR", "Fundo transparente"));

		// Only the word for the grid differs between cultures here: "grelha" in pt-PT and "grade"
		// in pt-BR. The rest of the sentence is identical.
		L.RegSTR("Tip sequence transparent",
			("pt-PT", "Apenas PNG — o JPEG não tem canal alfa. A grelha e os eixos ficam de fora."),
			("pt-BR", "Apenas PNG — o JPEG não tem canal alfa. A grade e os eixos ficam de fora."));

		L.RegSTR("Sequence needs folder", ("pt-PT", "Escolha primeiro uma pasta."), ("pt-BR", "Escolha primeiro uma pasta."));

		// a simulação demora: contagem, barra de progresso, hint, frase colapsável
		L.RegSTR("Solve elapsed",
			("pt-PT", "calculado em {0} s ({1} núcleos)"),
			("pt-BR", "calculado em {0} s ({1} núcleos)"));

		// The label is a single adjective. The longer explanation is registered separately under
		// "Tip fast solve", and the note shown after a fast run is registered under "Collapse fast
		// solve".
		L.RegSTR("Fast solve", ("pt-PT", "Rápido"), ("pt-BR", "Rápido"));

		L.RegSTR("Tip fast solve",
			("pt-PT", "Apenas para o motor de colisões. Várias vezes mais rápido, mas a mesma cena calculada duas vezes termina ligeiramente diferente - alguns objetos ficam até meia caixa ao lado. Desligue quando os números tiverem de ser comparáveis."),
			("pt-BR", "Apenas para o motor de colisões. Várias vezes mais rápido, mas a mesma cena calculada duas vezes termina ligeiramente diferente - alguns objetos ficam até meia caixa ao lado. Desligue quando os números tiverem de ser comparáveis."));

		L.RegSTR("Collapse fast solve",
			("pt-PT", "calculado em modo rápido - repetir dará um resultado ligeiramente diferente"),
			("pt-BR", "calculado em modo rápido - repetir dará um resultado ligeiramente diferente"));

		L.RegSTR("Solving title", ("pt-PT", "A simular"), ("pt-BR", "A simular"));
		// {0} is a body count and {1} a percentage, with the percent sign already in the text. For
		// example, 8 and 45 give "8 corpos · 45%".
		L.RegSTR("Solving bodies", ("pt-PT", "{0} corpos · {1}%"), ("pt-BR", "{0} corpos · {1}%"));
		L.RegSTR("Solving hint",
			("pt-PT", "Esc ou Parar termina mais cedo - o que já foi calculado é mantido."),
			("pt-BR", "Esc ou Parar termina mais cedo - o que já foi calculado é mantido."));
		L.RegSTR("Solving stopping", ("pt-PT", "A parar…"), ("pt-BR", "A parar…"));

		// {0} is an estimated image count and {1} the duration of the last run in seconds. "cerca
		// de" marks the count as approximate. "Sequence count unknown", which follows, instead
		// takes only the maximum as {0}.
		L.RegSTR("Sequence count estimate",
			("pt-PT", "cerca de {0} imagens (o último cálculo foi {1} s)"),
			("pt-BR", "cerca de {0} imagens (o último cálculo foi {1} s)"));

		L.RegSTR("Sequence count unknown",
			("pt-PT", "O número de imagens depende da duração do movimento (no máximo {0})."),
			("pt-BR", "O número de imagens depende da duração do movimento (no máximo {0})."));

		L.RegSTR("Simulate progress",
			("pt-PT", "Simulando {0} corpos… {1}%"),
			("pt-BR", "Simulando {0} corpos… {1}%"));

		L.RegSTR("Simulate stopped",
			("pt-PT", "Interrompido - o resto do movimento não foi calculado"),
			("pt-BR", "Interrompido - o resto do movimento não foi calculado"));

		// {0} is the current image and {1} the total. For example, 3 and 120 give "A guardar a
		// imagem 3 de 120…" in pt-PT and "Salvando a imagem 3 de 120…" in pt-BR, so the two
		// cultures phrase the ongoing action differently.
		L.RegSTR("Sequence progress",
			("pt-PT", "A guardar a imagem {0} de {1}…"),
			("pt-BR", "Salvando a imagem {0} de {1}…"));

		L.RegSTR("Sequence saved",
			("pt-PT", "Guardadas {0} imagens em {1}"),
			("pt-BR", "Salvas {0} imagens em {1}"));

		// {0} is the number of images kept and {1} the folder. The "imagem(ns)" and "mantida(s)"
		// forms cover both one image and several.
		L.RegSTR("Sequence stopped",
			("pt-PT", "Parado - {0} imagem(ns) mantida(s) em {1}"),
			("pt-BR", "Parado - {0} imagem(ns) mantida(s) em {1}"));

		// Here the cultures also differ in vocabulary: pt-PT has "escrever ficheiros" and pt-BR
		// has "gravar arquivos".
		L.RegSTR("Sequence not supported",
			("pt-PT", "Esta plataforma nao consegue escrever ficheiros de imagem - a biblioteca de desenho nao esta disponivel."),
			("pt-BR", "Esta plataforma nao consegue gravar arquivos de imagem - a biblioteca de desenho nao esta disponivel."));

		L.RegSTR("Button browse", ("pt-PT", "Procurar…"), ("pt-BR", "Procurar…"));
		L.RegSTR("Button save", ("pt-PT", "Guardar"), ("pt-BR", "Salvar"));
		L.RegSTR("Button cancel", ("pt-PT", "Cancelar"), ("pt-BR", "Cancelar"));

		L.RegSTR("Tip show labels",
			("pt-PT", "Oculta as etiquetas de veredicto quando muitos corpos se sobrepõem. O centro de massa, a linha de gravidade e o polígono de apoio permanecem."),
			("pt-BR", "Oculta as etiquetas de veredicto quando muitos corpos se sobrepõem. O centro de massa, a linha de gravidade e o polígono de apoio permanecem."));

		// {0} and {1} fill the support part at the end. The two spaces between the clauses and the
		// leading indent match the other "Compact" lines.
		L.RegSTR("Compact rolling",
			("pt-PT", "  rola — o contacto desloca-se, não há ângulo de tombamento   apoio {0} ({1})"),
			("pt-BR", "  rola — o contato se desloca, não há ângulo de tombamento   apoio {0} ({1})"));

		L.RegSTR("Rolling motion",
			("pt-PT", "  rolou — o contacto foi-se deslocando em vez de tombar"),
			("pt-BR", "  rolou — o contato foi se deslocando em vez de tombar"));

		L.RegSTR("UNDEFINED", ("pt-PT", "INDEFINIDO"), ("pt-BR", "INDEFINIDO"));

		// {2} is placed before "^2", so it should be a bare unit name. For example, the arguments
		// "face", 12.5, "cm" and 4 give "Apoio: face   área 12.5 cm^2   pontos de contacto 4".
		// "Mass report" uses the same unit slot with "^3".
		L.RegSTR("Support report",
			("pt-PT", "  Apoio: {0}   área {1} {2}^2   pontos de contacto {3}"),
			("pt-BR", "  Apoio: {0}   área {1} {2}^2   pontos de contacto {3}"));

		// Five placeholders appear in order: the weight, the tipping force, its height, the
		// sliding force and a/g. "N" is already written after {0}, {1} and {3}, so those arguments
		// are plain numbers.
		L.RegSTR("Force report",
			("pt-PT", "  Peso {0} N   força de tombamento {1} N à altura {2}   força de deslizamento {3} N   a/g {4}"),
			("pt-BR", "  Peso {0} N   força de tombamento {1} N à altura {2}   força de deslizamento {3} N   a/g {4}"));

		L.RegSTR("Mass report",
			("pt-PT", "  Massa {0} g   volume {1} {2}^3"),
			("pt-BR", "  Massa {0} g   volume {1} {2}^3"));

		L.RegSTR("Center of mass report",
			("pt-PT", "  Centro de massa {0}, {1}, {2}"),
			("pt-BR", "  Centro de massa {0}, {1}, {2}"));

		// {0} describes the mass and {1} lists its sources. The lowercase "exata" and "aproximada"
		// registered just below are feminine, so they agree with "A massa" if they are inserted
		// here.
		L.RegSTR("Mass source report",
			("pt-PT", "  A massa é {0}, calculada a partir de: {1}"),
			("pt-BR", "  A massa é {0}, calculada a partir de: {1}"));

		L.RegSTR("exact", ("pt-PT", "exata"), ("pt-BR", "exata"));
		L.RegSTR("approximate", ("pt-PT", "aproximada"), ("pt-BR", "aproximada"));

		// {0} is a piece count and {1} the default density, so the number comes from the argument
		// and not from the text. The user text name «Density» is kept in English inside guillemets
		// in both cultures.
		L.RegSTR("Default density used",
			("pt-PT", "{0} peça(s) não tinham o texto de utilizador «Density» — usado o valor predefinido {1} g/cm³."),
			("pt-BR", "{0} peça(s) não tinham o texto de utilizador «Density» — usado o valor predefinido {1} g/cm³."));

		L.RegSTR("Balance form title", ("pt-PT", "Simulação de equilíbrio"), ("pt-BR", "Simulação de equilíbrio"));
		L.RegSTR("Section objects", ("pt-PT", "Objetos"), ("pt-BR", "Objetos"));
		L.RegSTR("Section options", ("pt-PT", "Opções"), ("pt-BR", "Opções"));
		L.RegSTR("Section force", ("pt-PT", "Força externa"), ("pt-BR", "Força externa"));
		L.RegSTR("Section result", ("pt-PT", "Resultado"), ("pt-BR", "Resultado"));
		L.RegSTR("Column layer", ("pt-PT", "Camada"), ("pt-BR", "Camada"));
		L.RegSTR("Column name", ("pt-PT", "Nome"), ("pt-BR", "Nome"));
		L.RegSTR("Column material", ("pt-PT", "Material"), ("pt-BR", "Material"));
		L.RegSTR("Button add objects", ("pt-PT", "Adicionar objetos"), ("pt-BR", "Adicionar objetos"));

		L.RegSTR("Tip add objects",
			("pt-PT", "Adiciona à lista os objetos a analisar. Usa a seleção atual na vista ou, se não houver, pede para selecionar."),
			("pt-BR", "Adiciona à lista os objetos a analisar. Usa a seleção atual na vista ou, se não houver, pede para selecionar."));

		// This tooltip belongs to the friction table editor, whose title, note, reset question and
		// error texts follow.
		L.RegSTR("Tip friction table",
			("pt-PT", "Edita o coeficiente de atrito estático de cada nome de material. Partilhado por todos os modelos."),
			("pt-BR", "Edita o coeficiente de atrito estático de cada nome de material. Partilhado por todos os modelos."));
		L.RegSTR("Button defaults", ("pt-PT", "Valores predefinidos"), ("pt-BR", "Valores predefinidos"));
		L.RegSTR("Friction table title", ("pt-PT", "Tabela de atrito dos materiais"), ("pt-BR", "Tabela de atrito dos materiais"));

		// The default coefficient 0,4 is written into the text with a decimal comma. It is not a
		// placeholder, so it will not follow any value used in code.
		L.RegSTR("Friction table note",
			("pt-PT", "Atrito estático por nome de material. Os objetos encontram-no pelo texto de utilizador «Material» e todos os modelos o partilham. Um valor vazio significa o valor predefinido 0,4."),
			("pt-BR", "Atrito estático por nome de material. Os objetos encontram-no pelo texto de utilizador «Material» e todos os modelos o partilham. Um valor vazio significa o valor predefinido 0,4."));

		L.RegSTR("Friction table reset ask",
			("pt-PT", "Restaurar os valores incorporados? Os materiais que adicionou são mantidos."),
			("pt-BR", "Restaurar os valores incorporados? Os materiais que adicionou são mantidos."));

		// The placeholders appear out of index order: {1} is the rejected text and {0} the
		// material name. The argument order stays material first, value second, even though the
		// sentence mentions the value first.
		L.RegSTR("Friction table bad value",
			("pt-PT", "«{1}» não é um coeficiente de atrito válido para {0}. Introduza um número entre 0 e 10."),
			("pt-BR", "«{1}» não é um coeficiente de atrito válido para {0}. Introduza um número entre 0 e 10."));

		// {0} is the location the table could not be written to.
		L.RegSTR("Friction table save failed",
			("pt-PT", "Não foi possível escrever a tabela de atrito em {0}."),
			("pt-BR", "Não foi possível escrever a tabela de atrito em {0}."));
		L.RegSTR("Button add", ("pt-PT", "Adicionar"), ("pt-BR", "Adicionar"));
		L.RegSTR("Button remove", ("pt-PT", "Remover"), ("pt-BR", "Remover"));
		L.RegSTR("Button clear", ("pt-PT", "Limpar"), ("pt-BR", "Limpar"));
		L.RegSTR("Button analyze", ("pt-PT", "Analisar"), ("pt-BR", "Analisar"));
		L.RegSTR("Button simulate", ("pt-PT", "Simular"), ("pt-BR", "Simular"));
		L.RegSTR("Button stop", ("pt-PT", "Parar"), ("pt-BR", "Parar"));

		// This tooltip names the Esc key as an alternative to the button. Only the verb for
		// jumping differs between cultures: "salta" in pt-PT and "pula" in pt-BR.
		L.RegSTR("Tip stop",
			("pt-PT", "Para a reprodução e salta para a posição final. Esc faz o mesmo."),
			("pt-BR", "Para a reprodução e pula para a posição final. Esc faz o mesmo."));

		L.RegSTR("Collapse still moving",
			("pt-PT", "ainda em movimento ao atingir o limite de {0} s — corpos que rolam não param sozinhos"),
			("pt-BR", "ainda em movimento ao atingir o limite de {0} s — corpos que rolam não param sozinhos"));

		// The spelling "actuar" appears in pt-PT and "atuar" in pt-BR. The pt-PT text ends with
		// "largar" and the pt-BR text with "soltar".
		L.RegSTR("Collapse sustained",
			("pt-PT", "a carga continua a actuar, por isso acelera sem parar - quanto mais longe vai, mais forte bate. Desmarque a carga continua para empurrar e largar."),
			("pt-BR", "a carga continua a atuar, por isso acelera sem parar - quanto mais longe vai, mais forte bate. Desmarque a carga continua para empurrar e soltar."));

		// {0} is the number of bodies that already overlap at the start.
		L.RegSTR("Collapse concave",
			("pt-PT", "{0} corpos já se sobrepõem no início — as colisões usam invólucros convexos, por isso um apoio côncavo como uma escada engole o que está em cima. Marque Fixo nos apoios que não se movem."),
			("pt-BR", "{0} corpos já se sobrepõem no início — as colisões usam invólucros convexos, por isso um apoio côncavo como uma escada engole o que está em cima. Marque Fixo nos apoios que não se movem."));

		// {0} is the number of bodies marked as fixed. "Fixo" here matches the "Column fixed" text
		// registered further down.
		L.RegSTR("Collapse fixed",
			("pt-PT", "{0} corpos estao marcados como Fixo - nao se movem, o que bate neles para ali"),
			("pt-BR", "{0} corpos estao marcados como Fixo - nao se movem, o que bate neles para ali"));
		L.RegSTR("Button close", ("pt-PT", "Fechar"), ("pt-BR", "Fechar"));
		L.RegSTR("Label accuracy", ("pt-PT", "Precisão"), ("pt-BR", "Precisão"));
		L.RegSTR("Label ground", ("pt-PT", "Solo"), ("pt-BR", "Solo"));
		L.RegSTR("Label bodies", ("pt-PT", "Divisão"), ("pt-BR", "Divisão"));
		L.RegSTR("Label push height", ("pt-PT", "Altura de aplicação"), ("pt-BR", "Altura de aplicação"));
		L.RegSTR("Label force newton", ("pt-PT", "Força (N)"), ("pt-BR", "Força (N)"));
		L.RegSTR("Live update", ("pt-PT", "Recalcular automaticamente quando os objetos se moverem"), ("pt-BR", "Recalcular automaticamente quando os objetos se moverem"));
		L.RegSTR("Select objects to add", ("pt-PT", "Selecione os objetos a adicionar"), ("pt-BR", "Selecione os objetos a adicionar"));
		L.RegSTR("Missing object", ("pt-PT", "(eliminado)"), ("pt-BR", "(eliminado)"));
		L.RegSTR("Summary line", ("pt-PT", "{0} corpo(s)   {1}   ({2} ms)"), ("pt-BR", "{0} corpo(s)   {1}   ({2} ms)"));
		L.RegSTR("Form body line", ("pt-PT", "{0}   massa {1} g"), ("pt-BR", "{0}   massa {1} g"));
		L.RegSTR("Pick the force application point", ("pt-PT", "Indique o ponto de aplicação da força"), ("pt-BR", "Indique o ponto de aplicação da força"));
		L.RegSTR("Pick the force direction", ("pt-PT", "Indique a direção da força"), ("pt-BR", "Indique a direção da força"));
		// This sentence has no placeholders. The three failure modes it names appear again as the
		// "mode" words below.
		L.RegSTR("Force never fails",
			("pt-PT", "Nesta direção o corpo não tomba, não desliza nem se levanta com qualquer intensidade."),
			("pt-BR", "Nesta direção o corpo não tomba, não desliza nem se levanta com qualquer intensidade."));
		// The text contains escaped double quotes around the ∞ sign, so C# outputs literal quotes
		// in both cultures. {0}, {1} and {2} are multipliers for tipping, sliding and lifting, in
		// that order. For example, 2.5, 4 and ∞ give "tombamento x2.5   deslizamento x4
		// levantamento x∞".
		L.RegSTR("Force factors",
			("pt-PT", "  Quantas vezes as cargas podem crescer antes de:  tombamento x{0}   deslizamento x{1}   levantamento x{2}   (\"∞\" = não pode ocorrer)"),
			("pt-BR", "  Quantas vezes as cargas podem crescer antes de:  tombamento x{0}   deslizamento x{1}   levantamento x{2}   (\"∞\" = não pode ocorrer)"));
		L.RegSTR("Zero friction",
			("pt-PT", "O atrito é 0 — qualquer carga horizontal faz o corpo deslizar. Defina um coeficiente de atrito."),
			("pt-BR", "O atrito é 0 — qualquer carga horizontal faz o corpo deslizar. Defina um coeficiente de atrito."));
		L.RegSTR("Column mass", ("pt-PT", "Massa"), ("pt-BR", "Massa"));
		L.RegSTR("Column force", ("pt-PT", "Carga"), ("pt-BR", "Carga"));
		L.RegSTR("Column point", ("pt-PT", "Ponto"), ("pt-BR", "Ponto"));
		L.RegSTR("Column direction", ("pt-PT", "Direção"), ("pt-BR", "Direção"));
		L.RegSTR("Column newton", ("pt-PT", "N"), ("pt-BR", "N"));
		// The parenthesis describes the unchecked state, "desligado = empurrar e soltar", so the
		// label explains both states of one checkbox.
		L.RegSTR("Sustained load", ("pt-PT", "A carga continua a atuar depois de começar a tombar (desligado = empurrar e soltar)"), ("pt-BR", "A carga continua a atuar depois de começar a tombar (desligado = empurrar e soltar)"));
		L.RegSTR("Button reset", ("pt-PT", "Restaurar"), ("pt-BR", "Restaurar"));
		// Four placeholders appear: the body count, the result under self weight, the result with
		// the load and the milliseconds.
		L.RegSTR("Summary with load", ("pt-PT", "{0} corpo(s)   peso próprio: {1}   com carga: {2}   ({3} ms)"), ("pt-BR", "{0} corpo(s)   peso próprio: {1}   com carga: {2}   ({3} ms)"));
		// Both words are uppercase like the verdict words above. They have the same text in both
		// cultures.
		L.RegSTR("HOLD holds", ("pt-PT", "AGUENTA"), ("pt-BR", "AGUENTA"));
		L.RegSTR("HOLD fails", ("pt-PT", "FALHA"), ("pt-BR", "FALHA"));
		// These are lowercase nouns for failure modes, identical in both cultures, with "nenhum"
		// covering the case of no mode.
		L.RegSTR("mode tip", ("pt-PT", "tombamento"), ("pt-BR", "tombamento"));
		L.RegSTR("mode slide", ("pt-PT", "deslizamento"), ("pt-BR", "deslizamento"));
		L.RegSTR("mode lift", ("pt-PT", "levantamento"), ("pt-BR", "levantamento"));
		L.RegSTR("mode none", ("pt-PT", "nenhum"), ("pt-BR", "nenhum"));
		L.RegSTR("Cannot settle", ("pt-PT", "Não é possível encontrar uma posição de repouso para este corpo."), ("pt-BR", "Não é possível encontrar uma posição de repouso para este corpo."));
		// {0} is a count of tipping steps.
		L.RegSTR("Settle did not converge", ("pt-PT", "Continua sem repousar após {0} tombamentos. Corpos curvos podem nunca parar."), ("pt-BR", "Continua sem repousar após {0} tombamentos. Corpos curvos podem nunca parar."));
		L.RegSTR("Load lifts or slides", ("pt-PT", "A carga levanta ou desloca o corpo — um modelo de rotação quase-estático não consegue acompanhar. Reduza a força ou verifique os valores críticos."), ("pt-BR", "A carga levanta ou desloca o corpo — um modelo de rotação quase-estático não consegue acompanhar. Reduza a força ou verifique os valores críticos."));
		L.RegSTR("Balanced on edge", ("pt-PT", "O centro de massa está exatamente sobre o contacto — equilíbrio indiferente, sem direção de queda."), ("pt-BR", "O centro de massa está exatamente sobre o contacto — equilíbrio indiferente, sem direção de queda."));
		L.RegSTR("Already resting", ("pt-PT", "  Já em repouso — não é necessária rotação."), ("pt-BR", "  Já em repouso — não é necessária rotação."));
		L.RegSTR("Settled", ("pt-PT", "  Em repouso após {0} tombamento(s), rotação total {1}°."), ("pt-BR", "  Em repouso após {0} tombamento(s), rotação total {1}°."));
		// {0} is the distance the body was lowered. The sentence gives no unit, so the argument
		// has to carry one if one is wanted.
		L.RegSTR("Dropped to ground", ("pt-PT", "  Descido {0} até ao plano do solo comum."), ("pt-BR", "  Descido {0} até ao plano do solo comum."));
		// These keys are built from a lowercase category word and an option name, such as
		// "accuracy Exact", "ground CPlane", "bodies Separate" and "physics Engine". Each key must
		// match the string used at lookup exactly, including case and the single space.
		L.RegSTR("accuracy Exact", ("pt-PT", "Exata"), ("pt-BR", "Exata"));
		L.RegSTR("accuracy Fast", ("pt-PT", "Rápida"), ("pt-BR", "Rápida"));
		L.RegSTR("ground Auto", ("pt-PT", "Automático"), ("pt-BR", "Automático"));
		L.RegSTR("ground World", ("pt-PT", "XY universal"), ("pt-BR", "XY universal"));
		L.RegSTR("ground CPlane", ("pt-PT", "Plano C"), ("pt-BR", "Plano C"));
		L.RegSTR("bodies AllAsOne", ("pt-PT", "Tudo como um"), ("pt-BR", "Tudo como um"));
		L.RegSTR("bodies ByTopGroup", ("pt-PT", "Por grupo"), ("pt-BR", "Por grupo"));
		L.RegSTR("bodies ByProximity", ("pt-PT", "Por proximidade"), ("pt-BR", "Por proximidade"));
		L.RegSTR("bodies Separate", ("pt-PT", "Por objeto"), ("pt-BR", "Por objeto"));
		L.RegSTR("Label physics", ("pt-PT", "Física"), ("pt-BR", "Física"));
		L.RegSTR("physics Auto", ("pt-PT", "Automático"), ("pt-BR", "Automático"));
		L.RegSTR("physics Tipping", ("pt-PT", "Integração de tombamento"), ("pt-BR", "Integração de tombamento"));
		L.RegSTR("physics Settle", ("pt-PT", "Pousar (sem inércia)"), ("pt-BR", "Pousar (sem inércia)"));
		L.RegSTR("physics Engine", ("pt-PT", "Motor de colisão"), ("pt-BR", "Motor de colisão"));

		// The variants differ in clitic placement, "se podem chocar" in pt-PT against "podem se
		// chocar" in pt-BR, and in "modelação" against "modelagem".
		L.RegSTR("Tip physics",
			("pt-PT", "Automático usa o motor apenas quando os corpos se podem chocar, caso contrário a integração de tombamento. Pousar descarta a inércia e para na primeira posição de repouso — um auxílio de modelação que ignora os outros corpos."),
			("pt-BR", "Automático usa o motor apenas quando os corpos podem se chocar, caso contrário a integração de tombamento. Pousar descarta a inércia e para na primeira posição de repouso — um auxílio de modelagem que ignora os outros corpos."));
		// These lowercase shape nouns describe the kind of support. As plain nouns they fit inside
		// the support clauses of "Compact body", "Compact rolling" and "Degenerate contact" if
		// they are passed there.
		L.RegSTR("hull Polygon", ("pt-PT", "face"), ("pt-BR", "face"));
		L.RegSTR("hull Segment", ("pt-PT", "linha"), ("pt-BR", "linha"));
		L.RegSTR("hull Point", ("pt-PT", "ponto"), ("pt-BR", "ponto"));
		L.RegSTR("hull Empty", ("pt-PT", "nenhum"), ("pt-BR", "nenhum"));
		// The figure ~0,1% is part of the text, written with a decimal comma, and is not formatted
		// from a value.
		L.RegSTR("Tip accuracy", ("pt-PT", "Exato: integra o sólido. Rápido: malha de render — muito mais rápido, erro de volume ~0,1%. Mesmo veredicto."), ("pt-BR", "Exato: integra o sólido. Rápido: malha de render — muito mais rápido, erro de volume ~0,1%. Mesmo veredito."));
		L.RegSTR("Tip ground", ("pt-PT", "Plano em que o corpo assenta. Auto passa pelo ponto mais baixo da seleção."), ("pt-BR", "Plano em que o corpo se apoia. Auto passa pelo ponto mais baixo da seleção."));
		L.RegSTR("Tip ground level", ("pt-PT", "Altura do plano de solo (unidades do modelo). Apenas para World XY e CPlane."), ("pt-BR", "Altura do plano de solo (unidades do modelo). Apenas para World XY e CPlane."));
		L.RegSTR("Tip bodies", ("pt-PT", "Como a seleção é dividida em corpos rígidos — tudo como um / por grupo / por proximidade / por objeto. A simulação de desabamento exige por objeto."), ("pt-BR", "Como a seleção é dividida em corpos rígidos — tudo como um / por grupo / por proximidade / por objeto. A simulação de desabamento exige por objeto."));
		// This text states that 0 means the centre of mass height. Only the possessive differs
		// between cultures: pt-BR drops "suas".
		L.RegSTR("Tip push height", ("pt-PT", "Altura onde é aplicada a força de tombamento indicada. 0 = altura do centro de massa. Não move as suas cargas."), ("pt-BR", "Altura onde é aplicada a força de tombamento indicada. 0 = altura do centro de massa. Não move as cargas."));
		L.RegSTR("Tip force newton", ("pt-PT", "Intensidade em newtons atribuída à próxima carga adicionada. 1 kgf é cerca de 9,81 N."), ("pt-BR", "Intensidade em newtons atribuída à próxima carga adicionada. 1 kgf é cerca de 9,81 N."));
		L.RegSTR("Tip speed", ("pt-PT", "Velocidade de reprodução. A física é resolvida uma vez no início, pelo que isto só altera a velocidade de observação."), ("pt-BR", "Velocidade de reprodução. A física é resolvida uma vez no início, pelo que isto só altera a velocidade de observação."));
		// Both cultures keep the words MARGINAL and STABLE in English inside the sentence, while
		// the translated verdict words are registered separately above.
		L.RegSTR("Tip marginal angle", ("pt-PT", "Abaixo deste ângulo de tombamento o corpo é reportado como MARGINAL em vez de STABLE."), ("pt-BR", "Abaixo deste ângulo de tombamento o corpo é reportado como MARGINAL em vez de STABLE."));
		L.RegSTR("Column density", ("pt-PT", "Densidade"), ("pt-BR", "Densidade"));
		L.RegSTR("Column friction", ("pt-PT", "Atrito"), ("pt-BR", "Atrito"));
		L.RegSTR("Column fixed", ("pt-PT", "Fixo"), ("pt-BR", "Fixo"));
		L.RegSTR("verdict fixed", ("pt-PT", "FIXO"), ("pt-BR", "FIXO"));
		// {0} is the count of selected objects. The spelling differs by culture: "objectos
		// seleccionados" in pt-PT and "objetos selecionados" in pt-BR.
		L.RegSTR("Menu apply to", ("pt-PT", "Aplica-se aos {0} objectos seleccionados. Deixe vazio para usar o valor do documento."), ("pt-BR", "Aplica-se aos {0} objetos selecionados. Deixe vazio para usar o valor do documento."));
		L.RegSTR("Menu set density", ("pt-PT", "Definir densidade..."), ("pt-BR", "Definir densidade..."));
		L.RegSTR("Menu set friction", ("pt-PT", "Definir atrito..."), ("pt-BR", "Definir atrito..."));
		L.RegSTR("Menu fixed off", ("pt-PT", "Retirar fixo"), ("pt-BR", "Retirar fixo"));
		L.RegSTR("Menu fixed on", ("pt-PT", "Marcar como fixo"), ("pt-BR", "Marcar como fixo"));
		L.RegSTR("value overridden", ("pt-PT", "editado"), ("pt-BR", "editado"));
		L.RegSTR("density default", ("pt-PT", "predefinido"), ("pt-BR", "predefinido"));
		L.RegSTR("density inherited", ("pt-PT", "do bloco pai"), ("pt-BR", "do bloco pai"));
		// The default density 1,0 is written literally, like 0,4 in the friction note. The
		// cultures differ in "utilizador" against "usuário".
		L.RegSTR("Tip density column", ("pt-PT", "g/cc do texto de utilizador Density ou do nome do material. Faltando ambos, assume-se 1,0. A densidade e o atrito podem ser editados aqui — a alteração é guardada com esta análise e nunca é escrita no objeto."), ("pt-BR", "g/cc do texto de usuário Density ou do nome do material. Faltando ambos, assume-se 1,0. A densidade e o atrito podem ser editados aqui — a alteração é guardada com esta análise e nunca é escrita no objeto."));
		L.RegSTR("Tip list grip", ("pt-PT", "Arraste para mudar a altura da lista de objectos."), ("pt-BR", "Arraste para mudar a altura da lista de objetos."));
		L.RegSTR("Tip simulate", ("pt-PT", "Com inércia — mantém a velocidade em cada aterragem e pode rolar mais."), ("pt-BR", "Com inércia — mantém a velocidade em cada aterrissagem e pode rolar mais."));
		L.RegSTR("Tip reset", ("pt-PT", "Repõe tudo, incluindo os pontos de carga."), ("pt-BR", "Repõe tudo, incluindo os pontos de carga."));
		L.RegSTR("Tip analyze", ("pt-PT", "Reanalisar. Necessário após mudar CPlane, unidades, tolerância ou tabela de materiais."), ("pt-BR", "Reanalisar. Necessário após mudar CPlane, unidades, tolerância ou tabela de materiais."));
		L.RegSTR("Analyzing", ("pt-PT", "A analisar…"), ("pt-BR", "A analisar…"));
		L.RegSTR("Progress mass", ("pt-PT", "A calcular a massa"), ("pt-BR", "A calcular a massa"));
		L.RegSTR("Progress contact", ("pt-PT", "A calcular contacto e estabilidade"), ("pt-BR", "A calcular contacto e estabilidade"));
		// Four placeholders appear: the tilt angle, the margin, the support and its qualifier in
		// parentheses. The degree sign follows {0}.
		L.RegSTR("Compact body", ("pt-PT", "  inclinar {0}° para cair   margem {1}   apoio {2} ({3})"), ("pt-BR", "  inclinar {0}° para cair   margem {1}   apoio {2} ({3})"));
		L.RegSTR("Compact load", ("pt-PT", "  {0} carga(s), {1} N → {2}"), ("pt-BR", "  {0} carga(s), {1} N → {2}"));
		// Four values are joined by middle dots: a description, seconds, degrees and an impact
		// count, each with its unit already in the text.
		L.RegSTR("Compact motion", ("pt-PT", "  {0} · {1} s · {2}° · {3} impacto(s)"), ("pt-BR", "  {0} · {1} s · {2}° · {3} impacto(s)"));
		// {0} is the number of bodies in collision, {1} the number displaced and {2} the seconds.
		L.RegSTR("Compact collapse", ("pt-PT", "  desabamento — {0} corpos em colisão, {1} deslocados, {2} s"), ("pt-BR", "  desabamento — {0} corpos em colisão, {1} deslocados, {2} s"));
		L.RegSTR("Label ground level", ("pt-PT", "Z do solo"), ("pt-BR", "Z do solo"));
		L.RegSTR("Label marginal angle", ("pt-PT", "Ângulo limite"), ("pt-BR", "Ângulo limite"));
		L.RegSTR("Section animation", ("pt-PT", "Movimento (Simular)"), ("pt-BR", "Movimento (Simular)"));
		L.RegSTR("Label speed", ("pt-PT", "Reprodução"), ("pt-BR", "Reprodução"));
		L.RegSTR("Show animation", ("pt-PT", "Mostrar o movimento (desligado = ir diretamente à posição final)"), ("pt-BR", "Mostrar o movimento (desligado = ir diretamente à posição final)"));
		// The outcome phrases that follow are lowercase, so each reads as a continuation after
		// "Tombamento: " if passed as {0}.
		L.RegSTR("Animation outcome", ("pt-PT", "Tombamento: {0}"), ("pt-BR", "Tombamento: {0}"));
		L.RegSTR("outcome overturned", ("pt-PT", "parou numa nova posição"), ("pt-BR", "parou numa nova posição"));
		L.RegSTR("outcome returned", ("pt-PT", "inclinou-se mas voltou"), ("pt-BR", "inclinou-se mas voltou"));
		L.RegSTR("outcome still moving", ("pt-PT", "ainda em movimento no fim da simulação"), ("pt-BR", "ainda em movimento no fim da simulação"));
		L.RegSTR("outcome aborted", ("pt-PT", "interrompido — fora do que este modelo consegue acompanhar"), ("pt-BR", "interrompido — fora do que este modelo consegue acompanhar"));
		L.RegSTR("outcome did not start", ("pt-PT", "não tomba"), ("pt-BR", "não tomba"));
		L.RegSTR("Cannot animate", ("pt-PT", "Não é possível animar este corpo."), ("pt-BR", "Não é possível animar este corpo."));
		L.RegSTR("Will not tip", ("pt-PT", "Estaticamente estável e nada o empurra — adicione uma carga ou incline-o primeiro."), ("pt-BR", "Estaticamente estável e nada o empurra — adicione uma carga ou incline-o primeiro."));
		// {0} is the height the body was above the ground. The parenthesis states that free fall
		// is not modelled.
		L.RegSTR("Dropped before animating", ("pt-PT", "O corpo estava {0} acima do solo — foi assentado antes da animação (a queda livre não é modelada)."), ("pt-BR", "O corpo estava {0} acima do solo — foi assentado antes da animação (a queda livre não é modelada)."));
		L.RegSTR("Too many impacts", ("pt-PT", "Mais de {0} impactos — continua a tombar."), ("pt-BR", "Mais de {0} impactos — continua a tombar."));
		L.RegSTR("Animation stalled", ("pt-PT", "A rotação deixou de progredir — o contacto é degenerado."), ("pt-BR", "A rotação deixou de progredir — o contacto é degenerado."));
		L.RegSTR("Animation time limit", ("pt-PT", "Atingido o limite de {0} s com o corpo ainda em movimento."), ("pt-BR", "Atingido o limite de {0} s com o corpo ainda em movimento."));
		L.RegSTR("Cannot judge without contact", ("pt-PT", "Sem contacto — a estabilidade não pode ser avaliada."), ("pt-BR", "Sem contacto — a estabilidade não pode ser avaliada."));
		L.RegSTR("Center of mass at or below ground", ("pt-PT", "O centro de massa está no plano do solo ou abaixo — o ângulo de tombamento não está definido."), ("pt-BR", "O centro de massa está no plano do solo ou abaixo — o ângulo de tombamento não está definido."));
		L.RegSTR("Point contact verdict", ("pt-PT", "Contacto pontual — não existe área de apoio, qualquer perturbação o faz tombar."), ("pt-BR", "Contacto pontual — não existe área de apoio, qualquer perturbação o faz tombar."));
		L.RegSTR("Line contact verdict", ("pt-PT", "Contacto linear — pode tombar livremente em torno dessa linha."), ("pt-BR", "Contacto linear — pode tombar livremente em torno dessa linha."));
		L.RegSTR("Slides before tipping", ("pt-PT", "Desliza antes de tombar: o deslizamento exige {0} N, o tombamento {1} N."), ("pt-BR", "Desliza antes de tombar: o deslizamento exige {0} N, o tombamento {1} N."));
		// {0} counts the group members added without being selected. "Hidden or locked members
		// included" opens with "Destes", so it reads as a follow-up to this sentence.
		L.RegSTR("Group members auto included", ("pt-PT", "Foram incluídos {0} membro(s) de grupo não selecionados para que cada grupo continue a ser um só corpo rígido."), ("pt-BR", "Foram incluídos {0} membro(s) de grupo não selecionados para que cada grupo continue a ser um só corpo rígido."));
		L.RegSTR("Hidden or locked members included", ("pt-PT", "Destes, {0} estão ocultos ou bloqueados — a sua massa é contada."), ("pt-BR", "Destes, {0} estão ocultos ou bloqueados — a sua massa é contada."));
		L.RegSTR("Partial group selection", ("pt-PT", "{0} grupo(s) estão selecionados apenas em parte. O corpo rígido pode estar incompleto."), ("pt-BR", "{0} grupo(s) estão selecionados apenas em parte. O corpo rígido pode estar incompleto."));
		L.RegSTR("Ambiguous group membership", ("pt-PT", "{0} objeto(s) pertencem a grupos sobrepostos — o grupo superior é ambíguo."), ("pt-BR", "{0} objeto(s) pertencem a grupos sobrepostos — o grupo superior é ambíguo."));
		L.RegSTR("Below ground plane", ("pt-PT", "A geometria desce {0} abaixo do plano do solo."), ("pt-BR", "A geometria desce {0} abaixo do plano do solo."));
		L.RegSTR("No contact found", ("pt-PT", "Não foram encontrados pontos de contacto dentro de {0}. Verifique o plano do solo."), ("pt-BR", "Não foram encontrados pontos de contacto dentro de {0}. Verifique o plano do solo."));
		// {0} takes the contact shape, placed between "O contacto é" and the dash.
		L.RegSTR("Degenerate contact", ("pt-PT", "O contacto é {0} — estaticamente instável na hipótese de corpo rígido. O achatamento elástico está fora desta análise."), ("pt-BR", "O contacto é {0} — estaticamente instável na hipótese de corpo rígido. O achatamento elástico está fora desta análise."));
		L.RegSTR("Tolerance induced support", ("pt-PT", "A área de apoio resulta apenas de faces curvas dentro de {0} — o contacto real é um ponto ou uma linha. A estabilidade está sobrestimada."), ("pt-BR", "A área de apoio resulta apenas de faces curvas dentro de {0} — o contacto real é um ponto ou uma linha. A estabilidade está sobrestimada."));
		L.RegSTR("Brep is not a closed solid", ("pt-PT", "O objeto não é um sólido fechado. Superfícies abertas dão volumes plausíveis mas errados."), ("pt-BR", "O objeto não é um sólido fechado. Superfícies abertas dão volumes plausíveis mas errados."));
		L.RegSTR("Extrusion is not a closed solid", ("pt-PT", "A extrusão não tem tampas. Extrusões abertas dão volumes errados."), ("pt-BR", "A extrusão não tem tampas. Extrusões abertas dão volumes errados."));
		L.RegSTR("Mesh is not closed", ("pt-PT", "A malha não está fechada."), ("pt-BR", "A malha não está fechada."));
		L.RegSTR("SubD is not a closed solid", ("pt-PT", "A SubD não é um sólido fechado."), ("pt-BR", "A SubD não é um sólido fechado."));
		L.RegSTR("SubD to mesh conversion failed", ("pt-PT", "A conversão de SubD em malha falhou."), ("pt-BR", "A conversão de SubD em malha falhou."));
		L.RegSTR("Unsupported geometry type", ("pt-PT", "Tipo de geometria não suportado: {0}"), ("pt-BR", "Tipo de geometria não suportado: {0}"));
		L.RegSTR("Volume is zero or negative", ("pt-PT", "O volume é zero ou negativo ({0})."), ("pt-BR", "O volume é zero ou negativo ({0})."));
		L.RegSTR("Transform failed", ("pt-PT", "Falhou a transformação da geometria."), ("pt-BR", "Falhou a transformação da geometria."));
		L.RegSTR("Mass computation failed", ("pt-PT", "Falhou o cálculo da massa."), ("pt-BR", "Falhou o cálculo da massa."));
		// {0} is the nesting limit in levels.
		L.RegSTR("Block nesting too deep", ("pt-PT", "O aninhamento de blocos excede {0} níveis. Possível definição circular."), ("pt-BR", "O aninhamento de blocos excede {0} níveis. Possível definição circular."));
		L.RegSTR("Block definition missing", ("pt-PT", "Falta a definição do bloco."), ("pt-BR", "Falta a definição do bloco."));
		// This is the last registration. It wraps {0} in escaped double quotes, so the unreadable
		// text shows between literal quotes in both cultures.
		L.RegSTR("Density value unreadable", ("pt-PT", "O texto de utilizador «Density» \"{0}\" não é um número positivo. Será usado o valor predefinido."), ("pt-BR", "O texto de utilizador «Density» \"{0}\" não é um número positivo. Será usado o valor predefinido."));
	}
}
