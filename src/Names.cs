/// <summary>
/// Lists name fragments in five enums (car, front, back, base and midle), where each member's
/// declared position gives its integer value, starting from zero.
/// </summary>
public class Names
{
	public enum n_car
    {
		sunt,
		culpa,
		qui,
		deser,
		posue,
		solli,
		liqua,
		commo,
		lacus,
		volut,
		tincid,
		vitae,
		scele,
		felis,
		proin,
		mentu,
		arcu,
		non
	}

	public enum n_front
    {
		lit,
		sed,
		vel,
		cil,
		dol,
		fug,
		nul,
		par
	}

	public enum n_back
	{
		tur,
		cep,
		teu,
		sin,
		cat,
		cup,
		dat,
		tat
	}

	public enum n_base
	{
		stan,
		hemi,
		i,
		a,
		ge,
		mol,
		ani,
		dese,
		runt,
		gu,
		shi,
		wa,
		hu,
		n,
		se,
		su,
		sa,
		li,
		ki,
		ke,
		ku,
		u,
		e,
		o
	}

	public enum n_midle
    {
		ulpa,
		eni,
		ore,
		ad,
		ise,
		ari,
		ani,
		ici
	}

}
